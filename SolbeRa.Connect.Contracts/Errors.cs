namespace SolbeRa.Connect.Contracts
{
    // Error codes of the event hub's EventResponse (ecode)
    public static class Errors
    {
        /// <summary>
        /// An EventResponse whose ecode is 0 reports success.
        /// </summary>
        public const int Successful = 0;
    }
}
