// Stand-in replacement of Lextm.SharpSnmpLib written for this project: the SNMP value types.
using System;
using System.Net;
using System.Text;

namespace Lextm.SharpSnmpLib
{
    /// <summary>
    /// One SNMP value; ToBytes gives the whole BER frame, tag and length included.
    /// </summary>
    public interface ISnmpData
    {
        SnmpType TypeCode { get; }

        byte[] ToBytes();
    }

    /// <summary>
    /// Signed 32-bit INTEGER.
    /// </summary>
    public sealed class Integer32 : ISnmpData, IEquatable<Integer32>
    {
        private readonly int value;

        public Integer32(int value)
        {
            this.value = value;
        }

        public SnmpType TypeCode => SnmpType.Integer32;

        public int ToInt32() => value;

        public byte[] ToBytes() => Ber.Encode((byte)TypeCode, Ber.Signed(value));

        public override string ToString() => value.ToString(System.Globalization.CultureInfo.InvariantCulture);

        public bool Equals(Integer32 other) => !ReferenceEquals(other, null) && other.value == value;

        public override bool Equals(object obj) => Equals(obj as Integer32);

        public override int GetHashCode() => value;

        public static bool operator ==(Integer32 left, Integer32 right) => ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);

        public static bool operator !=(Integer32 left, Integer32 right) => !(left == right);
    }

    /// <summary>
    /// Base of the unsigned 32-bit application types.
    /// </summary>
    public abstract class UnsignedData : ISnmpData
    {
        private readonly uint value;

        protected UnsignedData(uint value)
        {
            this.value = value;
        }

        public abstract SnmpType TypeCode { get; }

        public uint ToUInt32() => value;

        public byte[] ToBytes() => Ber.Encode((byte)TypeCode, Ber.Unsigned(value));

        public override string ToString() => value.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Counter32 (application 1).
    /// </summary>
    public sealed class Counter32 : UnsignedData
    {
        public Counter32(uint value) : base(value)
        {
        }

        public override SnmpType TypeCode => SnmpType.Counter32;
    }

    /// <summary>
    /// Gauge32 (application 2).
    /// </summary>
    public sealed class Gauge32 : UnsignedData
    {
        public Gauge32(uint value) : base(value)
        {
        }

        public override SnmpType TypeCode => SnmpType.Gauge32;
    }

    /// <summary>
    /// TimeTicks (application 3), hundredths of a second.
    /// </summary>
    public sealed class TimeTicks : UnsignedData
    {
        public TimeTicks(uint value) : base(value)
        {
        }

        public override SnmpType TypeCode => SnmpType.TimeTicks;
    }

    /// <summary>
    /// OCTET STRING; ToString reads the bytes as UTF-8 text.
    /// </summary>
    public sealed class OctetString : ISnmpData, IEquatable<OctetString>
    {
        private readonly byte[] raw;

        public OctetString(string text)
        {
            raw = Encoding.UTF8.GetBytes(text ?? string.Empty);
        }

        public OctetString(byte[] raw)
        {
            this.raw = (byte[])(raw ?? new byte[0]).Clone();
        }

        public SnmpType TypeCode => SnmpType.OctetString;

        public byte[] ToBytes() => Ber.Encode((byte)TypeCode, raw);

        public override string ToString() => Encoding.UTF8.GetString(raw);

        public bool Equals(OctetString other)
        {
            if (ReferenceEquals(other, null) || other.raw.Length != raw.Length)
            {
                return false;
            }

            for (int i = 0; i < raw.Length; i++)
            {
                if (raw[i] != other.raw[i])
                {
                    return false;
                }
            }

            return true;
        }

        public override bool Equals(object obj) => Equals(obj as OctetString);

        public override int GetHashCode() => ToString().GetHashCode();
    }

    /// <summary>
    /// IpAddress (application 0), four bytes.
    /// </summary>
    public sealed class IP : ISnmpData
    {
        private readonly byte[] address;

        public IP(byte[] address)
        {
            if (address == null || address.Length != 4)
            {
                throw new ArgumentException("An IpAddress has four bytes.", nameof(address));
            }

            this.address = (byte[])address.Clone();
        }

        public IP(IPAddress address) : this(address.GetAddressBytes())
        {
        }

        public SnmpType TypeCode => SnmpType.IPAddress;

        public IPAddress ToIPAddress() => new IPAddress(address);

        public byte[] ToBytes() => Ber.Encode((byte)TypeCode, address);

        public override string ToString() => ToIPAddress().ToString();
    }

    /// <summary>
    /// Base of the values without content: NULL and the v2c exceptions.
    /// </summary>
    public abstract class EmptyData : ISnmpData
    {
        public abstract SnmpType TypeCode { get; }

        public byte[] ToBytes() => new byte[] { (byte)TypeCode, 0 };

        public override string ToString() => TypeCode.ToString();
    }

    /// <summary>
    /// NULL, the value of a variable in a request.
    /// </summary>
    public sealed class Null : EmptyData
    {
        public override SnmpType TypeCode => SnmpType.Null;
    }

    /// <summary>
    /// v2c exception: the object is not known to the agent.
    /// </summary>
    public sealed class NoSuchObject : EmptyData
    {
        public override SnmpType TypeCode => SnmpType.NoSuchObject;
    }

    /// <summary>
    /// v2c exception: the object is known but not this instance.
    /// </summary>
    public sealed class NoSuchInstance : EmptyData
    {
        public override SnmpType TypeCode => SnmpType.NoSuchInstance;
    }

    /// <summary>
    /// v2c exception: a GetNext walked past the last object.
    /// </summary>
    public sealed class EndOfMibView : EmptyData
    {
        public override SnmpType TypeCode => SnmpType.EndOfMibView;
    }

    /// <summary>
    /// One variable binding: an OID and its value (NULL in requests).
    /// </summary>
    public sealed class Variable
    {
        public Variable(ObjectIdentifier id) : this(id, new Null())
        {
        }

        public Variable(ObjectIdentifier id, ISnmpData data)
        {
            Id = id ?? throw new ArgumentNullException(nameof(id));
            Data = data ?? new Null();
        }

        public ObjectIdentifier Id { get; }

        public ISnmpData Data { get; }

        internal byte[] ToBytes() => Ber.Encode((byte)SnmpType.Sequence, new[] { Id.ToBytes(), Data.ToBytes() });

        public override string ToString() => Id + " = " + Data.TypeCode + ": " + Data;
    }
}
