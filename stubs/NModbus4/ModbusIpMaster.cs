// Stand-in for NModbus4's Modbus.Device.ModbusIpMaster (not served): the members DeltaDVPSEConnector calls,
// speaking Modbus TCP (MBAP header + PDU, function codes 1, 2 and 3) over the connected TcpClient it is given.
using System.Net.Sockets;

namespace Modbus.Device
{
    public class ModbusIpMaster : IDisposable
    {
        private const byte UnitId = 1;
        private readonly NetworkStream _stream;
        private ushort _transactionId;

        private ModbusIpMaster(TcpClient tcpClient)
        {
            _stream = tcpClient.GetStream();
        }

        public static ModbusIpMaster CreateIp(TcpClient tcpClient)
        {
            return new ModbusIpMaster(tcpClient);
        }

        public bool[] ReadCoils(ushort startAddress, ushort numberOfPoints)
        {
            return ToBits(Read(1, startAddress, numberOfPoints), numberOfPoints);
        }

        public bool[] ReadInputs(ushort startAddress, ushort numberOfPoints)
        {
            return ToBits(Read(2, startAddress, numberOfPoints), numberOfPoints);
        }

        public ushort[] ReadHoldingRegisters(ushort startAddress, ushort numberOfPoints)
        {
            byte[] data = Read(3, startAddress, numberOfPoints);
            ushort[] registers = new ushort[numberOfPoints];
            for (int i = 0; i < numberOfPoints; i++)
            {
                registers[i] = (ushort)(data[2 * i] << 8 | data[2 * i + 1]);
            }
            return registers;
        }

        private byte[] Read(byte functionCode, ushort startAddress, ushort numberOfPoints)
        {
            ushort transactionId = ++_transactionId;
            byte[] request = { (byte)(transactionId >> 8), (byte)transactionId, 0, 0, 0, 6, UnitId, functionCode,
                (byte)(startAddress >> 8), (byte)startAddress, (byte)(numberOfPoints >> 8), (byte)numberOfPoints };
            _stream.Write(request, 0, request.Length);

            byte[] header = ReadExactly(7);
            int length = header[4] << 8 | header[5];
            byte[] pdu = ReadExactly(length - 1);
            if ((header[0] << 8 | header[1]) != transactionId)
            {
                throw new IOException($"Modbus response for transaction {header[0] << 8 | header[1]}, expected {transactionId}.");
            }
            // An exception response throws IOException here, where NModbus4 throws SlaveException.
            if (pdu[0] != functionCode)
            {
                throw new IOException($"Modbus exception {pdu[1]} for function {functionCode}.");
            }
            return pdu.Skip(2).Take(pdu[1]).ToArray();
        }

        private byte[] ReadExactly(int count)
        {
            byte[] buffer = new byte[count];
            _stream.ReadExactly(buffer, 0, count);
            return buffer;
        }

        private static bool[] ToBits(byte[] data, int count)
        {
            bool[] bits = new bool[count];
            for (int i = 0; i < count; i++)
            {
                bits[i] = (data[i / 8] >> (i % 8) & 1) == 1;
            }
            return bits;
        }

        /// <summary>
        /// Disposing does nothing here, unlike NModbus4, which disposes its transport.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
