/*
 * Holds a module's safety-related parameters as named ModuleParameter properties and turns them
 * into the byte record returned by Data and DataWithoutCrc. Each parameter setter stores the
 * value, merges it into the Parameters list by TextId, and raises PropertyChanged. Reading Data
 * runs SetDataFromParameters. It packs two flag bytes built by GetPrmFlag1 and GetPrmFlag2 through
 * SetBit and SetBitArea, then appends the address, watchdog and CRC values in reversed
 * BitConverter order. Flag1 and Flag2, when set, replace the computed flag bytes outright. Every
 * parameter a read touches must be assigned first, because the packing code dereferences them
 * without null checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Velteza.Gsdml.Domain.Interfaces;

namespace Dorroro.Domain.Gsdml
{
    /// <summary>
    /// Serializable, but the event delegate field is marked NonSerialized, so subscribers are not
    /// written out with the record.
    /// </summary>
    [Serializable]
    public class FConfigurationRecord : IGsdmlModuleFConfigurationRecord, INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Backing fields for the parameters that are packed into the flag bytes and the data
        /// record; once assigned through its property, each one is also held in Parameters.
        /// </summary>
        private ModuleParameter fCheckiPar;
        private ModuleParameter fSil;
        private ModuleParameter fCrcLength;
        private ModuleParameter fCrcSeed;
        private ModuleParameter fPassivation;
        private ModuleParameter fBlockId;
        private ModuleParameter fParVersion;
        private ModuleParameter fSourceAdd;
        private ModuleParameter fDestAdd;
        private ModuleParameter fWdTime;

        private ModuleParameter fParCrc;
        private ModuleParameter fiParCrc;
        /// <summary>
        /// Every parameter assigned through a ModuleParameter property, kept by AddParameter at one
        /// entry per TextId.
        /// </summary>
        private List<ModuleParameter> parameters;

        private ushort fParamDescCrc;
        private string fSupportedParameters;
        private ushort index;
        private ushort transferSequence;
        private bool changeableWithBump;

        #endregion Fields

        #region Constructors

        public FConfigurationRecord()
        {
            // Parameters must exist before any parameter property is assigned, because every such
            // setter calls AddParameter, which searches this list.
            Parameters = new List<ModuleParameter>();
            Name = string.Empty;
        }

        #endregion Constructors

        #region Properties

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }

        public List<ModuleParameter> Parameters
        {
            get
            {
                return parameters;
            }
            set
            {
                parameters = value;
                OnPropertyChanged("Parameters");
            }
        }

        public bool IsVirtual { get; set; }

        /// <summary>
        /// When assigned, its value becomes the first data byte as is, and FCheckiPar, FSil,
        /// FCrcLength and FCrcSeed are then not read for that byte; it is still merged into
        /// Parameters like the others.
        /// </summary>
        public ModuleParameter Flag1
        {
            get
            {
                return flag1;
            }
            set
            {
                flag1 = value;
                AddParameter(flag1);
                OnPropertyChanged("Flag1");
            }
        }

        /// <summary>
        /// When assigned, its value becomes the second data byte as is, and the fields GetPrmFlag2
        /// would otherwise pack are not read for that byte.
        /// </summary>
        public ModuleParameter Flag2
        {
            get
            {
                return flag2;
            }
            set
            {
                flag2 = value;
                AddParameter(flag2);
                OnPropertyChanged("Flag2");
            }
        }

        /// <summary>
        /// Like every ModuleParameter property here, the setter stores the field, then replaces any
        /// Parameters entry with the same TextId, then raises PropertyChanged.
        /// </summary>
        public ModuleParameter FCheckiPar
        {
            get
            {
                return fCheckiPar;
            }
            set
            {
                fCheckiPar = value;
                AddParameter(fCheckiPar);
                OnPropertyChanged("FCheckiPar");
            }
        }
        public ModuleParameter FSil
        {
            get
            {
                return fSil;
            }
            set
            {
                fSil = value;
                AddParameter(fSil);
                OnPropertyChanged("FSil");
            }
        }
        public ModuleParameter FCrcLength
        {
            get
            {
                return fCrcLength;
            }
            set
            {
                fCrcLength = value;
                AddParameter(fCrcLength);
                OnPropertyChanged("FCrcLength");
            }
        }
        public ModuleParameter FCrcSeed
        {
            get
            {
                return fCrcSeed;
            }
            set
            {
                fCrcSeed = value;
                AddParameter(fCrcSeed);
                OnPropertyChanged("FCrcSeed");
            }
        }
        public ModuleParameter FPassivation
        {
            get
            {
                return fPassivation;
            }
            set
            {
                fPassivation = value;
                AddParameter(fPassivation);
                OnPropertyChanged("FPassivation");
            }
        }
        public ModuleParameter FBlockId
        {
            get
            {
                return fBlockId;
            }
            set
            {
                fBlockId = value;
                AddParameter(fBlockId);
                OnPropertyChanged("FBlockId");
            }
        }
        public ModuleParameter FParVersion
        {
            get
            {
                return fParVersion;
            }
            set
            {
                fParVersion = value;
                AddParameter(fParVersion);
                OnPropertyChanged("FParVersion");
            }
        }
        public ModuleParameter FSourceAdd
        {
            get
            {
                return fSourceAdd;
            }
            set
            {
                fSourceAdd = value;
                AddParameter(fSourceAdd);
                OnPropertyChanged("FSourceAdd");
            }
        }
        public ModuleParameter FDestAdd
        {
            get
            {
                return fDestAdd;
            }
            set
            {
                fDestAdd = value;
                AddParameter(fDestAdd);
                OnPropertyChanged("FDestAdd");
            }
        }
        public ModuleParameter FWdTime
        {
            get
            {
                return fWdTime;
            }
            set
            {
                fWdTime = value;
                AddParameter(fWdTime);
                OnPropertyChanged("FWdTime");
            }
        }
        /// <summary>
        /// Optional: when non-null, SetDataFromParameters appends two more bytes after FWdTime, and
        /// GetPrmFlag2 sets this parameter's bit.
        /// </summary>
        public ModuleParameter FWdTime2
        {
            get
            {
                return fWdTime2;
            }
            set
            {
                fWdTime2 = value;
                AddParameter(fWdTime2);
                OnPropertyChanged("FWdTime2");
            }
        }
        public ModuleParameter FParCrc
        {
            get
            {
                return fParCrc;
            }
            set
            {
                fParCrc = value;
                AddParameter(fParCrc);
                OnPropertyChanged("FParCrc");
            }
        }
        public
            ModuleParameter FiParCrc
        {
            get
            {
                return fiParCrc;
            }
            set
            {
                fiParCrc = value;
                AddParameter(fiParCrc);
                OnPropertyChanged("FiParCrc");
            }
        }
        public ushort FParamDescCrc
        {
            get
            {
                return fParamDescCrc;
            }
            set
            {
                fParamDescCrc = value;
                OnPropertyChanged("FParamDescCrc");
            }
        }
        public string FSupportedParameters
        {
            get
            {
                return fSupportedParameters;
            }
            set
            {
                fSupportedParameters = value;
                OnPropertyChanged("FSupportedParameters");
            }
        }
        public ushort Index
        {
            get
            {
                return index;
            }
            set
            {
                index = value;
                OnPropertyChanged("Index");
            }
        }
        public ushort TransferSequence
        {
            get
            {
                return transferSequence;
            }
            set
            {
                transferSequence = value;
                OnPropertyChanged("TransferSequence");
            }
        }
        public bool ChangeableWithBump
        {
            get
            {
                return changeableWithBump;
            }
            set
            {
                changeableWithBump = value;
                OnPropertyChanged("ChangeableWithBump");
            }
        }
        /// <summary>
        /// byte 2 Source Address, byte 2 Destination Address, byte 2 WD time
        /// dependent on Parameters: F_Source_Add, F_Dest_Add, F_WD_Time
        /// </summary>
        public byte[] Data
        {
            get
            {
                // Recomputed on every read, so a value given through the setter is replaced at the
                // next get; the result includes the six trailing CRC bytes.
                data = SetDataFromParameters(true);
                return data;
            }
            set
            {
                data = value;
            }
        }
        public byte[] DataWithoutCrc
        {
            get
            {
                // Same layout as Data without the FiParCrc and FParCrc bytes, so it can be read
                // before those two parameters are assigned.
                dataWithoutCrc = SetDataFromParameters(false);
                return dataWithoutCrc;
            }
            set
            {
                dataWithoutCrc = value;
            }
        }
        public byte[] IParCrcData
        {
            get
            {
                // The four bytes of FiParCrc's value as UInt32, in reversed BitConverter order;
                // these are the same bytes SetDataFromParameters appends for it.
                return System.BitConverter.GetBytes(System.Convert.ToUInt32(FiParCrc.Value)).Reverse().ToArray();
            }
        }

        /// <summary>
        /// The explicit interface setters accept only ModuleParameter instances; any other
        /// IGsdmlModuleParameter, or null, is ignored and leaves the current value and Parameters
        /// unchanged.
        /// </summary>
        IGsdmlModuleParameter IGsdmlModuleFConfigurationRecord.Flag1
        {
            get
            {
                return Flag1;
            }

            set
            {
                var gParameter = value as ModuleParameter;
                if (gParameter != null)
                {
                    Flag1 = gParameter;
                }
            }
        }

        IGsdmlModuleParameter IGsdmlModuleFConfigurationRecord.Flag2
        {
            get
            {
                return Flag2;
            }

            set
            {
                var gParameter = value as ModuleParameter;
                if (gParameter != null)
                {
                    Flag2 = gParameter;
                }
            }
        }

        IGsdmlModuleParameter IGsdmlModuleFConfigurationRecord.FCrcSeed
        {
            get
            {
                return FCrcSeed;
            }

            set
            {
                var gParameter = value as ModuleParameter;
                if (gParameter != null)
                {
                    FCrcSeed = gParameter;
                }
            }
        }

        IGsdmlModuleParameter IGsdmlModuleFConfigurationRecord.FCrcLength
        {
            get
            {
                return FCrcLength;
            }

            set
            {
                var gParameter = value as ModuleParameter;
                if (gParameter != null)
                {
                    FCrcLength = gParameter;
                }
            }
        }

        IGsdmlModuleParameter IGsdmlModuleFConfigurationRecord.FSil
        {
            get
            {
                return FSil;
            }

            set
            {
                var gParameter = value as ModuleParameter;
                if (gParameter != null)
                {
                    FSil = gParameter;
                }
            }
        }

        IGsdmlModuleParameter IGsdmlModuleFConfigurationRecord.FCheckiPar
        {
            get
            {
                return FCheckiPar;
            }

            set
            {
                var gParameter = value as ModuleParameter;
                if (gParameter != null)
                {
                    FCheckiPar = gParameter;
                }
            }
        }

        IGsdmlModuleParameter IGsdmlModuleFConfigurationRecord.FParVersion
        {
            get
            {
                return FParVersion;
            }

            set
            {
                var gParameter = value as ModuleParameter;
                if (gParameter != null)
                {
                    FParVersion = gParameter;
                }
            }
        }

        IGsdmlModuleParameter IGsdmlModuleFConfigurationRecord.FBlockId
        {
            get
            {
                return FBlockId;
            }

            set
            {
                var gParameter = value as ModuleParameter;
                if (gParameter != null)
                {
                    FBlockId = gParameter;
                }
            }
        }

        IGsdmlModuleParameter IGsdmlModuleFConfigurationRecord.FPassivation
        {
            get
            {
                return FPassivation;
            }

            set
            {
                var gParameter = value as ModuleParameter;
                if (gParameter != null)
                {
                    FPassivation = gParameter;
                }
            }
        }

        IGsdmlModuleParameter IGsdmlModuleFConfigurationRecord.FSourceAdd
        {
            get
            {
                return FSourceAdd;
            }

            set
            {
                var gParameter = value as ModuleParameter;
                if (gParameter != null)
                {
                    FSourceAdd = gParameter;
                }
            }
        }

        IGsdmlModuleParameter IGsdmlModuleFConfigurationRecord.FDestAdd
        {
            get
            {
                return FDestAdd;
            }

            set
            {
                var gParameter = value as ModuleParameter;
                if (gParameter != null)
                {
                    FDestAdd = gParameter;
                }
            }
        }

        IGsdmlModuleParameter IGsdmlModuleFConfigurationRecord.FWdTime
        {
            get
            {
                return FWdTime;
            }

            set
            {
                var gParameter = value as ModuleParameter;
                if (gParameter != null)
                {
                    FWdTime = gParameter;
                }
            }
        }

        IGsdmlModuleParameter IGsdmlModuleFConfigurationRecord.FiParCrc
        {
            get
            {
                return FiParCrc;
            }

            set
            {
                var gParameter = value as ModuleParameter;
                if (gParameter != null)
                {
                    FiParCrc = gParameter;
                }
            }
        }

        IGsdmlModuleParameter IGsdmlModuleFConfigurationRecord.FParCrc
        {
            get
            {
                return FParCrc;
            }

            set
            {
                var gParameter = value as ModuleParameter;
                if (gParameter != null)
                {
                    FParCrc = gParameter;
                }
            }
        }

        IGsdmlModuleParameter IGsdmlModuleFConfigurationRecord.FWdTime2
        {
            get
            {
                return FWdTime2;
            }

            set
            {
                var gParameter = value as ModuleParameter;
                if (gParameter != null)
                {
                    FWdTime2 = gParameter;
                }
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Matches on TextId with Equals, removes the old entry and appends the new one, so a
        /// replaced parameter moves to the end. Example: [A(TextId x), B(TextId y)] plus C(TextId
        /// x) gives [B, C].
        /// </summary>
        private void AddParameter(ModuleParameter parameter)
        {
            // Change or add item to the container, no duplicates allowed
            var existingParameter = Parameters.FirstOrDefault(p => p.TextId.Equals(parameter.TextId));
            if (existingParameter != null)
            {
                Parameters.Remove(existingParameter);
            }
            Parameters.Add(parameter);
        }

        /// <summary>
        /// Parameters are combined and bit shifted to new values
        /// </summary>
        private byte[] SetDataFromParameters(bool withCrc)
        {
            // Layout: byte 0 is flag 1, byte 1 is flag 2, bytes 2-3 FSourceAdd, 4-5 FDestAdd, 6-7
            // FWdTime, then 2 bytes of FWdTime2 if set, then with CRC 4 bytes of FiParCrc and 2 of
            // FParCrc, for 8, 10, 14 or 16 bytes in all.
            var result = new List<byte>();

            result.Add(GetPrmFlag1());
            result.Add(GetPrmFlag2());
            // Convert.ToUInt16 throws for values outside 0..65535. Each value is reversed from
            // BitConverter order, so on a little-endian host 0x1234 is written as 0x12 then 0x34.
            result.AddRange(BitConverter.GetBytes(Convert.ToUInt16(FSourceAdd.Value)).Reverse().ToArray());
            result.AddRange(BitConverter.GetBytes(Convert.ToUInt16(FDestAdd.Value)).Reverse().ToArray());
            result.AddRange(BitConverter.GetBytes(Convert.ToUInt16(FWdTime.Value)).Reverse().ToArray());
            if (FWdTime2 != null)
            {
                result.AddRange(BitConverter.GetBytes(Convert.ToUInt16(FWdTime2.Value)).Reverse().ToArray());
            }

            if (withCrc)
            {
                result.AddRange(BitConverter.GetBytes(Convert.ToUInt32(FiParCrc.Value)).Reverse().ToArray());
                result.AddRange(BitConverter.GetBytes(Convert.ToUInt16(FParCrc.Value)).Reverse().ToArray());
            }
            return result.ToArray();
        }

        /// <summary>
        /// Without Flag1, builds the byte from FCheckiPar's bit, two-bit areas for FSil and
        /// FCrcLength, and one bit for FCrcSeed. The list-valued fields are encoded as the position
        /// of the current value's string in AllowedValues.Values. A value not found gives IndexOf
        /// -1, cast to 255, which SetBitArea or SetBit rejects with ArgumentOutOfRangeException.
        /// </summary>
        private byte GetPrmFlag1()
        {
            if (Flag1 != null)
            {
                return (byte)Flag1.Value;
            }

            byte result = 0;
            // Only a value equal to "Check" yields 1; any other value yields 0.
            byte checkiStatus = Convert.ToByte(FCheckiPar.Value.Equals("Check") ? 1 : 0);
            result = SetBit(result, FCheckiPar.BitOffset, checkiStatus);

            // Fields with no AllowedValues are skipped and leave their bits at 0. Example: FSil at
            // BitOffset 0 whose value is the third allowed entry gives index 2, written as bits
            // 0-1 = 10.
            if (FSil.AllowedValues.Any())
            {
                byte safetyLevel = (byte)FSil.AllowedValues.Values.ToList().IndexOf(FSil.Value.ToString());
                result = SetBitArea(result, FSil.BitOffset, 2, safetyLevel);
            }

            if (FCrcLength.AllowedValues.Any())
            {
                byte crcLength = (byte)FCrcLength.AllowedValues.Values.ToList().IndexOf(FCrcLength.Value.ToString());
                crcLength = crcLength == 1 ? (byte)2 : crcLength; //gsdml -> Byte2 => 1 crclength / AT => Byte4 crcLength = 2
                // After the remap, index 0 writes 0 and index 1 writes 2 into the two bits; other
                // indices pass through unchanged, and an index above 3 throws in SetBitArea.
                result = SetBitArea(result, FCrcLength.BitOffset, 2, crcLength);
            }

            if (FCrcSeed.AllowedValues.Any())
            {
                byte crcSeed = (byte)FCrcSeed.AllowedValues.Values.ToList().IndexOf(FCrcSeed.Value.ToString());
                // SetBit accepts only 0 or 1, so FCrcSeed's value must sit at the first or second
                // AllowedValues position.
                result = SetBit(result, FCrcSeed.BitOffset, crcSeed);
            }

            return result;
        }

        /// <summary>
        /// Without Flag2, packs a passivation bit, a three-bit FBlockId, FWdTime2's presence bit
        /// and a two-bit version. Unlike in GetPrmFlag1, these fields are read without an
        /// AllowedValues check and must be non-null.
        /// </summary>
        private byte GetPrmFlag2()
        {
            if (Flag2 != null)
            {
                return (byte)Flag2.Value;
            }

            byte result = 0;

            // Passivation protocol
            byte passivation = Convert.ToByte(!FPassivation.Value.ToString().Equals("DeviceModule") ? 1 : 0);
            // The bit is 1 for every passivation value whose string is not exactly "DeviceModule".
            result = SetBit(result, FPassivation.BitOffset, passivation);

            // BlockId
            byte blockId = byte.Parse(FBlockId.Value.ToString());
            // FBlockId is parsed from its string: non-numeric text throws FormatException, a
            // number above 255 throws OverflowException, and 8 or more is rejected by SetBitArea
            // because only three bits are available.
            result = SetBitArea(result, FBlockId.BitOffset, 3, blockId);

            // The presence of FWdTime2 alone sets this bit; its value only affects the data bytes.
            if (FWdTime2 != null)
            {
                result = SetBit(result, FWdTime2.BitOffset, 1);
            }

            // Version
            byte version = Convert.ToByte(!FParVersion.Value.ToString().Equals("0") ? 1 : 0);
            // Any version string other than "0" encodes as 1, so this two-bit area only ever holds
            // 0 or 1.
            result = SetBitArea(result, FParVersion.BitOffset, 2, version);

            return result;
        }

        /// <summary>
        /// Clears the target bit before OR-ing, so a 0 can overwrite an existing 1. Example: input
        /// 0b0101, offset 2, value 0 gives 0b0001; value 1 at offset 1 on 0b0101 gives 0b0111.
        /// </summary>
        private byte SetBit(byte input, Int32 bitOffset, byte value)
        {
            byte result = input;

            if (value != 1 && value != 0)
            {
                throw new ArgumentOutOfRangeException("Value must be 0 or 1, passed value was "+value);
            }

            // clear bit
            result &= (byte)~(1 << bitOffset);
            // set value
            result |= (byte)(value << bitOffset);

            return result;
        }

        /// <summary>
        /// The value must be below 2^bitLength, or ArgumentOutOfRangeException is thrown. Example:
        /// input 0xFF, offset 3, length 3, value 5: clearing bits 3-5 gives 0xC7, and OR-ing
        /// 5&lt;&lt;3 = 0x28 gives 0xEF.
        /// </summary>
        private byte SetBitArea(byte input, Int32 bitOffset, Int32 bitLength, byte value)
        {
            byte result = input;

            if (value >= Math.Pow(2, bitLength))
            {
                throw new ArgumentOutOfRangeException("value", "Value must fit into specified bit length.");
            }

            // clear bits
            for (int i = 0; i < bitLength; i++)
            {
                result &= (byte)~(1 << (bitOffset + i));
            }

            // set value
            result |= (byte)(value << bitOffset);
            return result;
        }

        /// <summary>
        /// The custom accessors keep at most one copy of each handler: add removes it first, so
        /// subscribing the same delegate twice still raises it once per change.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                propertyChanged -= value; // Remove if it already exists. This prevents double add.
                propertyChanged += value;
            }

            remove
            {
                propertyChanged -= value;
            }
        }

        /// <summary>
        /// Event, welches ein PropertyChanged Event auslöst.
        /// </summary>
        /// <param name="propertyName">Name der Property, die das PropertyChanged Event ausgelöst hat.</param>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventArgs eventArgs = new PropertyChangedEventArgs(propertyName);
            if (propertyChanged != null)
            {
                propertyChanged.Invoke(this, eventArgs);
            }
        }

        #endregion Methods

        #region EventHandler

        /// <summary>
        /// NonSerialized keeps subscribers out of the serialized record, so after deserialization
        /// the field is null until handlers are added again.
        /// </summary>
        [field: NonSerialized]
        private PropertyChangedEventHandler propertyChanged;

        #endregion EventHandler

        #region Backing Fields

        private string name;
        /// <summary>
        /// data and dataWithoutCrc are overwritten by every read of their properties.
        /// </summary>
        private byte[] data;
        private byte[] dataWithoutCrc;
        private ModuleParameter fWdTime2;
        private ModuleParameter flag1;
        private ModuleParameter flag2;

        #endregion Backing Fields
    }

}
