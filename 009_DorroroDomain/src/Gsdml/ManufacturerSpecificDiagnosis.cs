/*
 * Keeps a manufacturer-specific diagnosis entry's offsets and length as strings and converts them
 * to numbers only when read through IGsdmlManufacturerSpecificDiagnosis. Numeric writes are stored
 * back as their decimal ToString text.
 */
using System;
using Velteza.Common.Extensions;
using Velteza.Gsdml.Domain.Interfaces;

namespace Dorroro.Domain.Gsdml
{
    public class ManufacturerSpecificDiagnosis : IGsdmlManufacturerSpecificDiagnosis
    {
        #region Public Properties
        public string Name { get; set; }
        public string DataType { get; set; }
        public string ByteOffset { get; set; }
        public string BitOffset { get; set; }
        public string BitLength { get; set; }
        #endregion // Public Properties

        #region Interface IGsdmlManufacturerSpecificDiagnosis

        UInt32 IGsdmlManufacturerSpecificDiagnosis.ByteOffset
        {
            get { return ByteOffset.ToUInt(); }
            set { ByteOffset = value.ToString(); }
        }

        Byte IGsdmlManufacturerSpecificDiagnosis.BitOffset
        {
            // In the default unchecked context the byte cast keeps only the low 8 bits, so "300"
            // reads as 44.
            get { return (byte)BitOffset.ToUInt(); }
            set { BitOffset = value.ToString(); }
        }

        Int32 IGsdmlManufacturerSpecificDiagnosis.BitLength
        {
            get { return BitLength.ToInt(); }
            set { BitLength = value.ToString(); }
        }

        #endregion // Interface IGsdmlManufacturerSpecificDiagnosis
    }
}
