// Stand-in replacement of Lextm.SharpSnmpLib written for this project: SNMP v1/v2c messages and PDUs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lextm.SharpSnmpLib
{
    /// <summary>
    /// The part of a message that carries the PDU.
    /// </summary>
    public sealed class Scope
    {
        public Scope(ISnmpPdu pdu)
        {
            Pdu = pdu ?? throw new ArgumentNullException(nameof(pdu));
        }

        public ISnmpPdu Pdu { get; }
    }

    /// <summary>
    /// A PDU: request id, error status and index, variable bindings.
    /// </summary>
    public interface ISnmpPdu : ISnmpData
    {
        Integer32 RequestId { get; }

        Integer32 ErrorStatus { get; }

        Integer32 ErrorIndex { get; }

        IList<Variable> Variables { get; }
    }

    /// <summary>
    /// Get, GetNext or Response PDU; TypeCode is its context tag (A0, A1, A2).
    /// </summary>
    public sealed class SnmpPdu : ISnmpPdu
    {
        public SnmpPdu(SnmpType typeCode, int requestId, int errorStatus, int errorIndex, IList<Variable> variables)
        {
            TypeCode = typeCode;
            RequestId = new Integer32(requestId);
            ErrorStatus = new Integer32(errorStatus);
            ErrorIndex = new Integer32(errorIndex);
            Variables = (variables ?? new List<Variable>()).ToList().AsReadOnly();
        }

        public SnmpType TypeCode { get; }

        public Integer32 RequestId { get; }

        public Integer32 ErrorStatus { get; }

        public Integer32 ErrorIndex { get; }

        public IList<Variable> Variables { get; }

        public byte[] ToBytes()
        {
            byte[] list = Ber.Encode((byte)SnmpType.Sequence, Variables.Select(v => v.ToBytes()));
            return Ber.Encode((byte)TypeCode, new[] { RequestId.ToBytes(), ErrorStatus.ToBytes(), ErrorIndex.ToBytes(), list });
        }
    }
}

namespace Lextm.SharpSnmpLib.Messaging
{
    /// <summary>
    /// Error status values of a response PDU.
    /// </summary>
    public enum ErrorCode
    {
        NoError = 0,
        TooBig = 1,
        NoSuchName = 2,
        BadValue = 3,
        ReadOnly = 4,
        GenError = 5,
    }

    /// <summary>
    /// An SNMP message: version, community and the PDU in its scope.
    /// </summary>
    public interface ISnmpMessage
    {
        VersionCode Version { get; }

        OctetString Community { get; }

        Scope Scope { get; }

        byte[] ToBytes();
    }

    /// <summary>
    /// SEQUENCE { version INTEGER, community OCTET STRING, PDU } as v1 and v2c send it.
    /// </summary>
    public abstract class CommunityMessage : ISnmpMessage
    {
        protected CommunityMessage(VersionCode version, OctetString community, ISnmpPdu pdu)
        {
            if (version == VersionCode.V3)
            {
                throw new ArgumentException("Only SNMP v1 and v2c messages are supported.", nameof(version));
            }

            Version = version;
            Community = community ?? throw new ArgumentNullException(nameof(community));
            Scope = new Scope(pdu);
        }

        public VersionCode Version { get; }

        public OctetString Community { get; }

        public Scope Scope { get; }

        public byte[] ToBytes()
        {
            return Ber.Encode((byte)SnmpType.Sequence, new[] { new Integer32((int)Version).ToBytes(), Community.ToBytes(), Scope.Pdu.ToBytes() });
        }
    }

    /// <summary>
    /// Get request.
    /// </summary>
    public sealed class GetRequestMessage : CommunityMessage
    {
        public GetRequestMessage(int requestId, VersionCode version, OctetString community, IList<Variable> variables)
            : base(version, community, new SnmpPdu(SnmpType.GetRequestPdu, requestId, 0, 0, variables))
        {
        }

        internal GetRequestMessage(VersionCode version, OctetString community, ISnmpPdu pdu) : base(version, community, pdu)
        {
        }
    }

    /// <summary>
    /// GetNext request: asks for the variable after each given OID.
    /// </summary>
    public sealed class GetNextRequestMessage : CommunityMessage
    {
        public GetNextRequestMessage(int requestId, VersionCode version, OctetString community, IList<Variable> variables)
            : base(version, community, new SnmpPdu(SnmpType.GetNextRequestPdu, requestId, 0, 0, variables))
        {
        }

        internal GetNextRequestMessage(VersionCode version, OctetString community, ISnmpPdu pdu) : base(version, community, pdu)
        {
        }
    }

    /// <summary>
    /// Response of an agent.
    /// </summary>
    public sealed class ResponseMessage : CommunityMessage
    {
        public ResponseMessage(int requestId, VersionCode version, OctetString community, ErrorCode error, int index, IList<Variable> variables)
            : base(version, community, new SnmpPdu(SnmpType.ResponsePdu, requestId, (int)error, index, variables))
        {
        }

        internal ResponseMessage(VersionCode version, OctetString community, ISnmpPdu pdu) : base(version, community, pdu)
        {
        }
    }
}
