namespace SolbeRa.Connect.DeltaDVPSEModbus.model
{
    /// <summary>
    /// How a register block is read (Registers.ReadingMethod), by the Modbus function code the connector uses.
    /// </summary>
    public static class ReadingMethod
    {
        public const int Coils = 1;
        /// <summary>
        /// Function code 2 reads discrete inputs, one bit per input.
        /// </summary>
        public const int Inputs = 2;
        public const int InputRegisters = 3;
    }
}
