/*
 * Computes a fingerprint string for a type plate by concatenating selected fields into one string
 * and hashing it with SHA-1, returned as Base64. Two field layouts exist: the current one and a V1
 * one, which adds Description but leaves out TransmissionType and Protocol. The two methods
 * therefore give different hashes for the same plate, and a stored hash only matches when
 * recomputed with the same layout.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Sinetplan.Domain.Interfaces;

namespace Sinetplan.Domain.TypePlates
{
    public static class AnpTypePlateHash
    {
        public static string GetHash(IAnpTypePlate typePlate)
        {
            return GetHash(ConvertToString(typePlate));
        }

        public static string GetHashV1(IAnpTypePlate typePlate)
        {
            return GetHash(ConvertToV1String(typePlate));
        }

        /// <summary>
        /// ASCII encoding turns every non-ASCII character into '?', so such characters affect the
        /// hash only through their count. SHA-1 gives 20 bytes, which become a 28-character Base64
        /// string.
        /// </summary>
        private static string GetHash(string tpAsString)
        {
            string hashString;
            using (var sha = SHA1.Create())
            {
                hashString = Convert.ToBase64String(sha.ComputeHash(Encoding.ASCII.GetBytes(tpAsString)));
            }

            return hashString;
        }

        /// <summary>
        /// Fields are appended with no separators and null strings add nothing. Different plates
        /// can therefore share an input: MaxPacketSize 15 with Burst 0 and MaxPacketSize 1 with
        /// Burst 50 both contribute "150". Enum fields append their names.
        /// </summary>
        private static string ConvertToString(IAnpTypePlate typePlate)
        {
            var result = new StringBuilder();
            
            result.Append(typePlate.Name);
            result.Append(typePlate.Version);
            result.Append(typePlate.Author);
            result.Append(typePlate.Company);
            
            result.Append(typePlate.Product);
            result.Append(typePlate.ProductVersion);
            result.Append(typePlate.ProductCompany);

            result.Append(typePlate.MaxPacketSize);
            result.Append(typePlate.Burst);
            result.Append(typePlate.SustainableRate);

            result.Append(typePlate.TrafficClass);
            result.Append(typePlate.TransmissionType);
            result.Append(typePlate.Protocol);

            // Round-trips the text through the system default encoding and then decodes it as
            // UTF-8. Pure ASCII text comes back unchanged.
            var encodedBytes = System.Text.Encoding.Default.GetBytes(result.ToString());
            return Encoding.UTF8.GetString(encodedBytes);
        }

        /// <summary>
        /// Same scheme as ConvertToString, with Description inserted after Name and nothing
        /// appended after TrafficClass.
        /// </summary>
        private static string ConvertToV1String(IAnpTypePlate typePlate)
        {
            var result = new StringBuilder();

            result.Append(typePlate.Name);
            result.Append(typePlate.Description);
            result.Append(typePlate.Version);
            result.Append(typePlate.Author);
            result.Append(typePlate.Company);

            result.Append(typePlate.Product);
            result.Append(typePlate.ProductVersion);
            result.Append(typePlate.ProductCompany);

            result.Append(typePlate.MaxPacketSize);
            result.Append(typePlate.Burst);
            result.Append(typePlate.SustainableRate);

            result.Append(typePlate.TrafficClass);

            var encodedBytes = System.Text.Encoding.Default.GetBytes(result.ToString());
            return Encoding.UTF8.GetString(encodedBytes);
        }
    }
}
