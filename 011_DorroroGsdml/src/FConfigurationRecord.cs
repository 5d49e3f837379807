using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Dorroro.Gsdml {
    /// <summary>
    /// Fail-safe parameter record. Setting any typed F-property also puts that parameter into
    /// Parameters, and every change raises PropertyChanged with the property name.
    /// </summary>
    public class FConfigurationRecord : INotifyPropertyChanged {
        private string id;

        public string Name {
            get { return name; }
            set {
                name = value;
                OnPropertyChanged("Name");
            }
        }

        private string group;

        /// <summary>
        /// Replacing the list leaves the typed F-properties as they are, and Data reads only those.
        /// </summary>
        public List<ModuleParameter> Parameters {
            get { return parameters; }
            set {
                parameters = value;
                OnPropertyChanged("Parameters");
            }
        }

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

        private List<ModuleParameter> parameters;

        private ushort fParamDescCrc;

        private string fSupportedParameters;
        private ushort index;

        private ushort transferSequence;

        private bool changeableWithBump;

        public ModuleParameter FCheckiPar {
            get { return fCheckiPar; }
            set {
                fCheckiPar = value;
                AddParameter(fCheckiPar);
                OnPropertyChanged("FCheckiPar");
            }
        }

        public ModuleParameter FSil {
            get { return fSil; }
            set {
                fSil = value;
                AddParameter(fSil);
                OnPropertyChanged("FSil");
            }
        }

        public ModuleParameter FCrcLength {
            get { return fCrcLength; }
            set {
                fCrcLength = value;
                AddParameter(fCrcLength);
                OnPropertyChanged("FCrcLength");
            }
        }

        public ModuleParameter FCrcSeed {
            get { return fCrcSeed; }
            set {
                fCrcSeed = value;
                AddParameter(fCrcSeed);
                OnPropertyChanged("FCrcSeed");
            }
        }

        public ModuleParameter FPassivation {
            get { return fPassivation; }
            set {
                fPassivation = value;
                AddParameter(fPassivation);
                OnPropertyChanged("FPassivation");
            }
        }

        public ModuleParameter FBlockId {
            get { return fBlockId; }
            set {
                fBlockId = value;
                AddParameter(fBlockId);
                OnPropertyChanged("FBlockId");
            }
        }

        public ModuleParameter FParVersion {
            get { return fParVersion; }
            set {
                fParVersion = value;
                AddParameter(fParVersion);
                OnPropertyChanged("FParVersion");
            }
        }

        public ModuleParameter FSourceAdd {
            get { return fSourceAdd; }
            set {
                fSourceAdd = value;
                AddParameter(fSourceAdd);
                OnPropertyChanged("FSourceAdd");
            }
        }

        public ModuleParameter FDestAdd {
            get { return fDestAdd; }
            set {
                fDestAdd = value;
                AddParameter(fDestAdd);
                OnPropertyChanged("FDestAdd");
            }
        }

        public ModuleParameter FWdTime {
            get { return fWdTime; }
            set {
                fWdTime = value;
                AddParameter(fWdTime);
                OnPropertyChanged("FWdTime");
            }
        }

        private ModuleParameter fWdTime2;

        public ModuleParameter FWdTime2 {
            get { return fWdTime2; }
            set {
                fWdTime2 = value;
                AddParameter(fWdTime2);
                OnPropertyChanged("FWdTime2");
            }
        }

        public ModuleParameter FParCrc {
            get { return fParCrc; }
            set {
                fParCrc = value;
                AddParameter(fParCrc);
                OnPropertyChanged("FParCrc");
            }
        }

        public ModuleParameter FiParCrc {
            get { return fiParCrc; }
            set {
                fiParCrc = value;
                AddParameter(fiParCrc);
                OnPropertyChanged("FiParCrc");
            }
        }

        public ushort FParamDescCrc {
            get {
                return fParamDescCrc;
            }
            set {
                fParamDescCrc = value;
                OnPropertyChanged("FParamDescCrc");
            }
        }

        public string FSupportedParameters {
            get {
                return fSupportedParameters;
            }
            set {
                fSupportedParameters = value;
                OnPropertyChanged("FSupportedParameters");
            }
        }

        public ushort Index {
            get { return index; }
            set {
                index = value;
                OnPropertyChanged("Index");
            }
        }

        public ushort TransferSequence {
            get { return transferSequence; }
            set {
                transferSequence = value;
                OnPropertyChanged("TransferSequence");
            }
        }

        public bool ChangeableWithBump {
            get { return changeableWithBump; }
            set {
                changeableWithBump = value;
                OnPropertyChanged("ChangeableWithBump");
            }
        }

        private byte[] data;

        private byte[] dataWithoutCrc;

        [NonSerialized]
        private PropertyChangedEventHandler propertyChanged;

        /// <summary>
        /// The name of the record
        /// </summary>
        private string name;

        public FConfigurationRecord()
        {
            Parameters = new List<ModuleParameter>();
            Name = string.Empty;
        }

        /// <summary>
        /// Adds a new parameter to the record. If a parameter with the same name already exists, the old one will be
        /// removed.
        /// </summary>
        /// <param name="parameter">The parameter that should be added</param>
        private void AddParameter(ModuleParameter parameter)
        {
            // Matching is by TextId, so the new parameter and every listed one need a non-null
            // TextId. A replaced parameter moves to the end of the list.
            ModuleParameter oldParameter = Parameters.FirstOrDefault(p => p.TextId.Equals(parameter.TextId));
            if (oldParameter != null)
            {
                Parameters.Remove(oldParameter);
            }
            Parameters.Add(parameter);
        }

        /// <summary>
        /// As all F-Parameters have to be set before hand the data is only set in the getter.
        /// Part one lists some flags
        /// 1. Flag :
        ///     - CheckIPar (bit8): 0=NoCheck (default) 1=Check
        ///     - SIL (bit7:6): 01=SIL2, 11=SIL3
        ///     - CRC1Length (bit5): 0=3ByteCrc 1=4ByteCrc
        ///     - CRC1Seed (bit4): 0=CrcSeed0 1=CrcSeed1
        /// 2. Flag :
        /// 2.1. authentic:
        ///     - Passivation (bit8): 0=DeviceModule 1=DeviceChannel
        ///     - F_Block_ID (bit7:5):
        ///         - 000=Fail-safe vals chan
        ///         - 001=Fail-safe vals input
        ///         - 010=Fail-safe vals output
        ///         - 011=Fail-safe vals mixed
        ///         - 100=DeviceSpecific
        ///     - F_WD_Time2 (bit4): not used
        ///     - F_Par_Version (bit3:2): 00=V1-mode 01=Mixed-mode, 10 = Version2-mode
        ///     - F_Source_Add: 1..65534 default 1
        ///     - F_Dest_Add: 1..65534 default 1
        ///     - F_WD_Time: 10 to max uint32 default 500 (= 5s)
        /// 2.2. vol264:
        ///     - Passivation vol264 (bit8): 0=DeviceModule|1=DeviceChannel
        ///     - F_BlockID (bit7:5): 0 channel, 1 input, 2 output, 3 mixed-mode, 4 device (specific)
        ///     - F_WD_Time2: WD_Time2 enabled/disabled
        ///     - F_Par_Version (bit4:3): 0 = V1-mode (vol263), 1 = V2-mode (vol264)
        ///     - F_CE_CRC (bit2:1): fixed value 00
        ///     - F_Source_Add: 1..65534 default 1
        ///     - F_Dest_Add: 1..65534 default 1
        ///     - F_WD_Time: watchdog time in ms
        ///     - F_WD_Time2 (optional): F_WD_Time2
        /// </summary>
        /// <returns>The data as bytes</returns>
        public byte[] Data {
            // Rebuilt from the F-properties on each read, so a value assigned through the setter
            // is replaced at the next read. FCheckiPar, FSil, FCrcLength, FCrcSeed, FPassivation,
            // FBlockId, FParVersion, FSourceAdd, FDestAdd, FWdTime, FiParCrc and FParCrc must all
            // be set.
            get {
                data = SetDataFromParameters(true);
                return data;
            }
            set {
                data = value;
            }
        }

        /// <summary>
        /// Returns the recordset as well as SetDataFromParameters(), but without the iParCrc and ParameterCrc.
        /// This is required for the F-Destination address when using DeviceAccessPoints with multiple modules.
        /// That requires an Input and Output address for each module. E.g.:
        /// 
        /// Module 1:
        /// <UserStructIdentItem UserStructIdent="32837" InputAddress="5" 
        /// OutputAddress="5" F_Source_Add="1" F_Dest_Out_Add="5" F_Dest_In_Add="5"
        /// 
        /// Module 2:
        /// <UserStructIdentItem UserStructIdent="32838" InputAddress="4" 
        /// OutputAddress="4" F_Source_Add="1" F_Dest_Out_Add="4" F_Dest_In_Add="4"
        /// 
        /// As the Checksum is based on the fSourceAdd or fDestAdd, the checksum would differs from module to module
        /// if left unchanged.
        /// </summary>
        /// <returns>The data as bytes without iParCrc and parameterCrc</returns>
        public byte[] DataWithoutCrc {
            // Holds the same bytes as Data without the last six, so FiParCrc and FParCrc may be
            // unset here.
            get {
                dataWithoutCrc = SetDataFromParameters(false);
                return dataWithoutCrc;
            }
            set {
                dataWithoutCrc = value;
            }
        }

        /// <summary>
        /// Gets the iParCrc as byte array 
        /// </summary>
        /// <returns>The iParCrc as byte array</returns>
        public byte[] IParCrcData {
            get {
                // Four bytes, big-endian, identical to the F_iPar_CRC bytes inside Data. Example:
                // 0x12345678 gives 12 34 56 78.
                return BitConverter.GetBytes(Convert.ToUInt32(FiParCrc.Value)).Reverse().ToArray();
            }
        }

        /// <summary>
        /// The layout is flag 1 and flag 2, then F_Source_Add, F_Dest_Add, F_WD_Time and an
        /// optional F_WD_Time2 at two big-endian bytes each. With CRCs, a four-byte F_iPar_CRC and
        /// a two-byte F_Par_CRC follow. Example: 8 bytes, or 14 with CRCs. Each two-byte field goes
        /// through Convert.ToUInt16, which throws OverflowException above 65535; a watchdog time of
        /// 500 gives 0x01 0xF4.
        /// </summary>
        private byte[] SetDataFromParameters(bool withCrc)
        {
            List<byte> result = new List<byte>();

            // flag 1
            result.Add(GetPrmFlag1());

            // flag 2
            result.Add(GetPrmFlag2());

            // F_Source_Add
            result.AddRange(BitConverter.GetBytes(Convert.ToUInt16(FSourceAdd.Value)).Reverse().ToArray());

            // F_Dest_Add
            result.AddRange(BitConverter.GetBytes(Convert.ToUInt16(FDestAdd.Value)).Reverse().ToArray());

            // F_WD_Time
            result.AddRange(BitConverter.GetBytes(Convert.ToUInt16(FWdTime.Value)).Reverse().ToArray());

            // F_WD_Time2
            if (FWdTime2 != null)
            {
                // Present only when FWdTime2 is set; it then adds two bytes and moves the CRCs two
                // bytes further.
                result.AddRange(BitConverter.GetBytes(Convert.ToUInt16(FWdTime2.Value)).Reverse().ToArray());
            }

            // The CRCs come last, which keeps every other byte at the same position as in
            // DataWithoutCrc.
            if (withCrc)
            {
                // F_iPar_CRC
                result.AddRange(BitConverter.GetBytes(Convert.ToUInt32(FiParCrc.Value)).Reverse().ToArray());

                // F_Par_CRC
                result.AddRange(BitConverter.GetBytes(Convert.ToUInt16(FParCrc.Value)).Reverse().ToArray());
            }

            return result.ToArray();
        }

        /// <summary>
        /// Bit positions come from each parameter's BitOffset, not from fixed positions in this
        /// class. A parameter with empty AllowedValues leaves its bits at 0.
        /// </summary>
        private byte GetPrmFlag1()
        {
            byte prmFlag1 = 0;

            // CheckiPar
            byte checkIPar = (byte)(FCheckiPar.Value.Equals("Check") ? 1 : 0);
            // The bit is 1 only for exactly the string "Check"; any other value gives 0.
            prmFlag1 = SetBit(prmFlag1, FCheckiPar.BitOffset, checkIPar);

            // SIL
            if (FSil.AllowedValues.Any()) {
                // The field holds the value's position in AllowedValues.Values, so that order
                // matters. A value not in the list gives index -1, which the byte cast turns into
                // 255 and SetBitArea rejects.
                byte silIndex = (byte)FSil.AllowedValues.Values.ToList().IndexOf(FSil.Value.ToString());
                prmFlag1 = SetBitArea(prmFlag1, FSil.BitOffset, 2, silIndex);
            }

            // F_CRC_Length
            if (FCrcLength.AllowedValues.Any()) {
                byte crcLengthIndex = (byte)FCrcLength.AllowedValues.Values.ToList().IndexOf(FCrcLength.Value.ToString());
                // Index 1 is written as binary 10 (2); other indexes are written as they are.
                crcLengthIndex = crcLengthIndex == 1 ? (byte)2 : crcLengthIndex;
                prmFlag1 = SetBitArea(prmFlag1, FCrcLength.BitOffset, 2, crcLengthIndex);
            }

            // F_CRC_Seed
            if (FCrcSeed.AllowedValues.Any()) {
                // SetBit accepts only 0 or 1, so only the first two allowed values pass.
                byte crcSeedIndex = (byte)FCrcSeed.AllowedValues.Values.ToList().IndexOf(FCrcSeed.Value.ToString());
                prmFlag1 = SetBit(prmFlag1, FCrcSeed.BitOffset, crcSeedIndex);
            }

            return prmFlag1;
        }

        private byte GetPrmFlag2()
        {
            byte prmFlag2 = 0;

            // F_Passivation
            byte passivation = (byte)(FPassivation.Value.ToString().Equals("DeviceModule") ? 0 : 1);
            // Any value other than "DeviceModule" gives 1.
            prmFlag2 = SetBit(prmFlag2, FPassivation.BitOffset, passivation);

            // F_BlockId
            byte blockIdIndex = byte.Parse(FBlockId.Value.ToString());

            // The value must parse as a number from 0 to 7 to fit three bits; text that is not a
            // number throws FormatException.
            prmFlag2 = SetBitArea(prmFlag2, FBlockId.BitOffset, 3, blockIdIndex);

            // F_WD_Time2
            if (FWdTime2 != null)
            {
                // The mere presence of F_WD_Time2 sets its flag bit; its value is appended to the
                // data separately.
                prmFlag2 = SetBit(prmFlag2, FWdTime2.BitOffset, 1);
            }

            // F_Par_Version
            byte parVersionIndex = (byte)(FParVersion.Value.ToString().Equals("0") ? 0 : 1);

            // "0" gives 0, and any other value gives 1 in the two-bit field.
            prmFlag2 = SetBitArea(prmFlag2, FParVersion.BitOffset, 2, parVersionIndex);

            return prmFlag2;
        }

        /// <summary>
        /// The same bit helper as in ConfigurationRecord: it clears the bit, then sets it from
        /// value.
        /// </summary>
        private byte SetBit(byte input, int bitOffset, byte value)
        {
            byte inputByte = input;

            if (value != 1 && value != 0)
            {
                throw new ArgumentOutOfRangeException("Value must be 0 or 1, passed value was " + value.ToString());
            }

            inputByte = (byte)((inputByte & ~(1 << bitOffset)) | (value << bitOffset));
            return inputByte;
        }

        /// <summary>
        /// value must be below 2^bitLength. The loop clears bit bitOffset + i, since + binds
        /// tighter than the shift.
        /// </summary>
        private byte SetBitArea(byte input, int bitOffset, int bitLength, byte value)
        {
            byte inputByte = input;

            if (value >= Math.Pow(2, bitLength))
            {
                throw new ArgumentOutOfRangeException("value", "Value must fit into specified bit length.");
            }

            // delete old value
            for (int i = 0; i < bitLength; ++i)
            {
                inputByte &= (byte)~(1 << bitOffset + i);
            }

            // set new value
            inputByte |= (byte)(value << bitOffset);
            return inputByte;
        }

        #region INotifyPropertyChanged-Elemente

        public event PropertyChangedEventHandler PropertyChanged
        {
            // Removing first means a handler added twice is still called only once.
            add
            {
                this.propertyChanged -= value;
                this.propertyChanged += value;
            }

            remove
            {
                this.propertyChanged -= value;
            }
        }

        /// <summary>
        /// Loest das PropertyChanged-Event aus
        /// </summary>
        /// <param name="propertyName">Der Name der Property, deren Wert sich geaendert hat</param>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);

            if (this.propertyChanged != null)
            {
                this.propertyChanged(this, e);
            }
        }

        #endregion //// INotifyPropertyChanged-Elemente
    }
}
