// Stand-in replacement of Lextm.SharpSnmpLib written for this project: OBJECT IDENTIFIER.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Lextm.SharpSnmpLib
{
    /// <summary>
    /// An OID; ToString gives the dotted form without a leading dot, ordering is lexicographic by arc.
    /// </summary>
    public sealed class ObjectIdentifier : ISnmpData, IEquatable<ObjectIdentifier>, IComparable<ObjectIdentifier>, IComparable
    {
        private readonly uint[] arcs;

        /// <summary>
        /// Parses "1.3.6.1.2.1.1.1.0"; a leading dot is allowed.
        /// </summary>
        public ObjectIdentifier(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                throw new ArgumentException("Empty object identifier.", nameof(text));
            }

            string[] parts = text.Trim().TrimStart('.').Split('.');
            arcs = parts.Select(p => uint.Parse(p, NumberStyles.None, CultureInfo.InvariantCulture)).ToArray();
            Validate();
        }

        public ObjectIdentifier(uint[] numerical)
        {
            arcs = (uint[])(numerical ?? throw new ArgumentNullException(nameof(numerical))).Clone();
            Validate();
        }

        /// <summary>
        /// Decodes the BER content (without tag and length).
        /// </summary>
        internal ObjectIdentifier(byte[] content)
        {
            var result = new List<uint>();
            ulong current = 0;
            foreach (byte b in content)
            {
                current = (current << 7) | (uint)(b & 0x7F);
                if ((b & 0x80) != 0)
                {
                    continue;
                }

                if (result.Count == 0)
                {
                    uint first = current < 40 ? 0u : current < 80 ? 1u : 2u;
                    result.Add(first);
                    result.Add((uint)(current - first * 40));
                }
                else
                {
                    result.Add((uint)current);
                }

                current = 0;
            }

            if (result.Count == 0)
            {
                throw new InvalidDataException("Empty OBJECT IDENTIFIER.");
            }

            arcs = result.ToArray();
        }

        public SnmpType TypeCode => SnmpType.ObjectIdentifier;

        public uint[] ToNumerical() => (uint[])arcs.Clone();

        public byte[] ToBytes()
        {
            var content = new List<byte>();
            AppendArc(content, arcs[0] * 40 + (arcs.Length > 1 ? arcs[1] : 0));
            for (int i = 2; i < arcs.Length; i++)
            {
                AppendArc(content, arcs[i]);
            }

            return Ber.Encode((byte)TypeCode, content.ToArray());
        }

        public override string ToString() => string.Join(".", arcs.Select(a => a.ToString(CultureInfo.InvariantCulture)));

        public int CompareTo(ObjectIdentifier other)
        {
            if (ReferenceEquals(other, null))
            {
                return 1;
            }

            int count = Math.Min(arcs.Length, other.arcs.Length);
            for (int i = 0; i < count; i++)
            {
                if (arcs[i] != other.arcs[i])
                {
                    return arcs[i] < other.arcs[i] ? -1 : 1;
                }
            }

            return arcs.Length.CompareTo(other.arcs.Length);
        }

        public int CompareTo(object obj) => CompareTo(obj as ObjectIdentifier);

        /// <summary>
        /// True when this OID equals other or lies below it.
        /// </summary>
        public bool StartsWith(ObjectIdentifier other)
        {
            return other.arcs.Length <= arcs.Length && SameArcs(other, other.arcs.Length);
        }

        public bool Equals(ObjectIdentifier other) => !ReferenceEquals(other, null) && other.arcs.Length == arcs.Length && SameArcs(other, arcs.Length);

        public override bool Equals(object obj) => Equals(obj as ObjectIdentifier);

        public override int GetHashCode()
        {
            int hash = 17;
            foreach (uint arc in arcs)
            {
                hash = hash * 31 + (int)arc;
            }

            return hash;
        }

        public static bool operator ==(ObjectIdentifier left, ObjectIdentifier right) => ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);

        public static bool operator !=(ObjectIdentifier left, ObjectIdentifier right) => !(left == right);

        private bool SameArcs(ObjectIdentifier other, int count)
        {
            for (int i = 0; i < count; i++)
            {
                if (arcs[i] != other.arcs[i])
                {
                    return false;
                }
            }

            return true;
        }

        private void Validate()
        {
            // A single arc passes this check here; SharpSnmpLib requires at least two arcs.
            if (arcs.Length == 0 || arcs[0] > 2 || (arcs.Length > 1 && arcs[0] < 2 && arcs[1] >= 40))
            {
                throw new ArgumentException("Invalid object identifier " + ToString() + ".");
            }
        }

        private static void AppendArc(List<byte> content, uint arc)
        {
            var bytes = new List<byte> { (byte)(arc & 0x7F) };
            for (arc >>= 7; arc > 0; arc >>= 7)
            {
                bytes.Insert(0, (byte)(0x80 | (arc & 0x7F)));
            }

            content.AddRange(bytes);
        }
    }
}
