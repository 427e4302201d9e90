using System;

namespace NormeTra.UaBase
{
    #region Message Type Constants

    /// <summary>
    /// The values used identify the message type in an OPC UA binary message.
    /// </summary>
    public static class MessageTypes
    {
        /// <remarks />
        public const uint Hello = 0x464C4548; // 'HELF';

        /// <remarks />
        public const uint Acknowledge = 0x464B4341; // 'ACKF';

        /// <remarks />
        public const uint Error = 0x46525245; // 'ERRF';

        /// <remarks />
        public const uint Open = 0x464E504F; // 'OPNF';

        /// <remarks />
        public const uint Close = 0x464F4C43; // 'CLOF';

        /// <remarks />
        public const uint MessageFinal = 0x4647534D; // 'MSGF';

        /// <remarks />
        public const uint MessageIntermediate = 0x4347534D; // 'MSGC';

        /// <remarks />
        public const uint MessageAbort = 0x4147534D; // 'MSGA';
        
        /// <remarks />
        public const uint ReverseHello = 0x46454852; // 'RHEF';
    }
    #endregion
}
