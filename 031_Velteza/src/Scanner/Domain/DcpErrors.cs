using System;
using PcapDotNet.Packets.PnDcp;

namespace Velteza.Scanner.Domain
{
    /// <summary>
    /// Outcome of a DCP request: no error, the block error a device answered, or no answer at
    /// all. A device's block error converts to it directly.
    /// </summary>
    public struct DcpErrors : IEquatable<DcpErrors>
    {
        private const int CommunicationErrorValue = 0x100;

        public static readonly DcpErrors NO_ERROR = new DcpErrors((int)DcpBlockError.BlockNoError);
        public static readonly DcpErrors OK = NO_ERROR;
        public static readonly DcpErrors Ok = NO_ERROR;
        public static readonly DcpErrors COMMUNICATION_ERROR = new DcpErrors(CommunicationErrorValue);

        private readonly int value;

        private DcpErrors(int value)
        {
            this.value = value;
        }

        /// <summary>
        /// The device's block error, or null for no error and for no answer.
        /// </summary>
        public DcpBlockError? BlockError => value == 0 || value == CommunicationErrorValue ? (DcpBlockError?)null : (DcpBlockError)value;

        public static implicit operator DcpErrors(DcpBlockError blockError) => new DcpErrors((int)blockError);

        public static bool operator ==(DcpErrors left, DcpErrors right) => left.value == right.value;

        public static bool operator !=(DcpErrors left, DcpErrors right) => left.value != right.value;

        public bool Equals(DcpErrors other) => value == other.value;

        public override bool Equals(object obj) => obj is DcpErrors other && Equals(other);

        public override int GetHashCode() => value;

        public override string ToString() => value == 0 ? nameof(NO_ERROR) : value == CommunicationErrorValue ? nameof(COMMUNICATION_ERROR) : ((DcpBlockError)value).ToString();
    }
}
