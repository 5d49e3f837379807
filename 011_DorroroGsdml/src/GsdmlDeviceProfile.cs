using System.Xml.Schema;
using System.Xml.Serialization;
using Dorroro.Gsdml.DeviceProfiles;

namespace Dorroro.Gsdml
{
    // The part of the GSDML device profile schema that is read from a GSDML file with the
    // XmlSerializer. Elements are qualified with the device profile namespace, attributes are not.
    // Arrays stay null when the file has no such element.

    /// <summary>
    /// Root element of a GSDML file.
    /// </summary>
    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    [XmlRoot(Namespace = DeviceProfileNamespace.Uri, IsNullable = false)]
    public class ISO15745Profile
    {
        /// <summary>
        /// Null when the file has no ProfileBody element. Elements and attributes without a
        /// matching property are skipped when reading.
        /// </summary>
        public ProfileBodyT ProfileBody { get; set; }
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class ProfileBodyT
    {
        public DeviceIdentityT DeviceIdentity { get; set; }

        public DeviceFunctionT DeviceFunction { get; set; }

        public ApplicationProcessT ApplicationProcess { get; set; }
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class DeviceIdentityT
    {
        public ExternalTextRefT InfoText { get; set; }

        public TokenParameterT VendorName { get; set; }

        /// <summary>
        /// Kept as the attribute text, so reading never fails on its format. Any number in it has
        /// to be parsed by the caller.
        /// </summary>
        [XmlAttribute]
        public string VendorID { get; set; }

        [XmlAttribute]
        public string DeviceID { get; set; }
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class DeviceFunctionT
    {
        public DeviceFunctionTFamily Family { get; set; }
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class DeviceFunctionTFamily
    {
        [XmlAttribute]
        public string MainFamily { get; set; }

        [XmlAttribute]
        public string ProductFamily { get; set; }
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class ApplicationProcessT
    {
        /// <summary>
        /// XmlArrayItem reads a wrapper element named after the property, holding
        /// DeviceAccessPointItem children. An empty wrapper gives an empty array; a missing one
        /// gives null.
        /// </summary>
        [XmlArrayItem("DeviceAccessPointItem", IsNullable = false)]
        public DeviceAccessPointItemT[] DeviceAccessPointList { get; set; }

        [XmlArrayItem("ModuleItem", IsNullable = false)]
        public ModuleItemT[] ModuleList { get; set; }

        /// <summary>
        /// Typed as object[], so its items have to be cast to SubmoduleItemT.
        /// </summary>
        [XmlArrayItem("SubmoduleItem", typeof(SubmoduleItemT), IsNullable = false)]
        public object[] SubmoduleList { get; set; }

        [XmlArrayItem("ValueItem", IsNullable = false)]
        public ValueItemT[] ValueList { get; set; }

        /// <summary>
        /// The three item kinds share one array, in file order. The element name picks the type,
        /// and readers tell the kinds apart by type.
        /// </summary>
        [XmlArrayItem("ChannelDiagItem", typeof(ChannelDiagItemT), IsNullable = false)]
        [XmlArrayItem("SystemDefinedChannelDiagItem", typeof(SystemDefinedChannelDiagItemT), IsNullable = false)]
        [XmlArrayItem("ProfileChannelDiagItem", typeof(ProfileChannelDiagItemT), IsNullable = false)]
        public object[] ChannelDiagList { get; set; }

        [XmlArrayItem("UnitDiagTypeItem", typeof(UnitDiagTypeItemT), IsNullable = false)]
        public object[] UnitDiagTypeList { get; set; }

        [XmlArrayItem("GraphicItem", IsNullable = false)]
        public GraphicItemT[] GraphicsList { get; set; }

        [XmlArrayItem("CategoryItem", IsNullable = false)]
        public CategoryItemT[] CategoryList { get; set; }

        /// <summary>
        /// Not an XmlArrayItem list: ExternalTextListT maps its own children.
        /// </summary>
        public ExternalTextListT ExternalTextList { get; set; }
    }

    /// <summary>
    /// Reference to a text of the external text list.
    /// </summary>
    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class ExternalTextRefT
    {
        [XmlAttribute]
        public string TextId { get; set; }
    }

    /// <summary>
    /// Element whose content is its Value attribute (vendor name, order number, release).
    /// </summary>
    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class TokenParameterT
    {
        [XmlAttribute]
        public string Value { get; set; }
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class ExternalTextListT
    {
        /// <summary>
        /// PrimaryLanguage is a wrapper element with Text children, while Language elements repeat
        /// directly under ExternalTextList with no wrapper.
        /// </summary>
        [XmlArrayItem("Text", IsNullable = false)]
        public ExternalTextT[] PrimaryLanguage { get; set; }

        [XmlElement("Language")]
        public LanguageT[] Language { get; set; }
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class ExternalTextT
    {
        [XmlAttribute]
        public string TextId { get; set; }

        [XmlAttribute]
        public string Value { get; set; }
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class LanguageT
    {
        [XmlElement("Text")]
        public ExternalTextT[] Text { get; set; }

        /// <summary>
        /// Read as xml:lang, qualified with the XML namespace unlike the other attributes. The
        /// property name has to stay lang to match the attribute name.
        /// </summary>
        [XmlAttribute(Form = XmlSchemaForm.Qualified, Namespace = DeviceProfileNamespace.XmlUri)]
        public string lang { get; set; }
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class GraphicItemT
    {
        [XmlAttribute]
        public string ID { get; set; }

        [XmlAttribute]
        public string GraphicFile { get; set; }
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class GraphicsReferenceTGraphicItemRef
    {
        [XmlAttribute]
        public string Type { get; set; }

        [XmlAttribute]
        public string GraphicItemTarget { get; set; }
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class CategoryItemT
    {
        [XmlAttribute]
        public string ID { get; set; }

        [XmlAttribute]
        public string TextId { get; set; }
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class ModuleInfoT
    {
        public ExternalTextRefT Name { get; set; }

        public ExternalTextRefT InfoText { get; set; }

        public TokenParameterT OrderNumber { get; set; }

        public TokenParameterT SoftwareRelease { get; set; }

        [XmlAttribute]
        public string CategoryRef { get; set; }

        [XmlAttribute]
        public string SubCategory1Ref { get; set; }
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class SubslotListTSubslotItem
    {
        /// <summary>
        /// Read as xs:unsignedShort, so a value outside 0 to 65535, or one that is not a number,
        /// makes the whole Deserialize call fail. The other ushort attributes behave the same way.
        /// </summary>
        [XmlAttribute]
        public ushort SubslotNumber { get; set; }

        [XmlAttribute]
        public string TextId { get; set; }
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class DeviceAccessPointItemT
    {
        public ModuleInfoT ModuleInfo { get; set; }

        [XmlArrayItem("SubslotItem", IsNullable = false)]
        public SubslotListTSubslotItem[] SubslotList { get; set; }

        public DeviceAccessPointItemTIOConfigData IOConfigData { get; set; }

        [XmlArrayItem("ModuleItemRef", IsNullable = false)]
        public UseableModulesTModuleItemRef[] UseableModules { get; set; }

        [XmlArrayItem("VirtualSubmoduleItem", IsNullable = false)]
        public BuiltInSubmoduleItemT[] VirtualSubmoduleList { get; set; }

        [XmlArrayItem("GraphicItemRef", IsNullable = false)]
        public GraphicsReferenceTGraphicItemRef[] Graphics { get; set; }

        [XmlAttribute]
        public string ID { get; set; }

        [XmlAttribute]
        public string ModuleIdentNumber { get; set; }

        [XmlAttribute]
        public string PhysicalSlots { get; set; }

        /// <summary>
        /// A missing attribute reads as 0.
        /// </summary>
        [XmlAttribute]
        public uint NumberOfSubmodules { get; set; }
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class DeviceAccessPointItemTIOConfigData
    {
        [XmlAttribute]
        public ushort MaxInputLength { get; set; }

        [XmlAttribute]
        public ushort MaxOutputLength { get; set; }

        [XmlAttribute]
        public ushort MaxApplicationInputLength { get; set; }

        [XmlAttribute]
        public ushort MaxApplicationOutputLength { get; set; }

        /// <summary>
        /// An absent bool attribute reads as false. Present values follow xs:boolean, so "true",
        /// "false", "1" and "0" are accepted.
        /// </summary>
        [XmlAttribute]
        public bool ApplicationLengthIncludesIOxS { get; set; }
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class UseableModulesTModuleItemRef
    {
        [XmlAttribute]
        public string ModuleItemTarget { get; set; }

        /// <summary>
        /// These slot lists stay text. An absent attribute reads as null, not as an empty string.
        /// </summary>
        [XmlAttribute]
        public string AllowedInSlots { get; set; }

        [XmlAttribute]
        public string FixedInSlots { get; set; }
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class ModuleItemT
    {
        public ModuleInfoT ModuleInfo { get; set; }

        [XmlArrayItem("SubslotItem", IsNullable = false)]
        public SubslotListTSubslotItem[] SubslotList { get; set; }

        [XmlArrayItem("VirtualSubmoduleItem", IsNullable = false)]
        public BuiltInSubmoduleItemT[] VirtualSubmoduleList { get; set; }

        [XmlArrayItem("SubmoduleItemRef", IsNullable = false)]
        public UseableSubmodulesTSubmoduleItemRef[] UseableSubmodules { get; set; }

        [XmlArrayItem("GraphicItemRef", IsNullable = false)]
        public GraphicsReferenceTGraphicItemRef[] Graphics { get; set; }

        [XmlAttribute]
        public string ID { get; set; }

        [XmlAttribute]
        public string ModuleIdentNumber { get; set; }

        [XmlAttribute]
        public string PhysicalSubslots { get; set; }
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class UseableSubmodulesTSubmoduleItemRef
    {
        [XmlAttribute]
        public string SubmoduleItemTarget { get; set; }

        /// <summary>
        /// As with the slot lists, these stay text and are null when absent.
        /// </summary>
        [XmlAttribute]
        public string AllowedInSubslots { get; set; }

        [XmlAttribute]
        public string FixedInSubslots { get; set; }
    }

    /// <summary>
    /// What virtual (built-in) and pluggable submodules have in common.
    /// </summary>
    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class SubmoduleItemBaseT
    {
        public SubmoduleItemBaseTIOData IOData { get; set; }

        public SubmoduleItemBaseTRecordDataList RecordDataList { get; set; }

        public ModuleInfoT ModuleInfo { get; set; }

        [XmlAttribute]
        public string ID { get; set; }

        [XmlAttribute]
        public string SubmoduleIdentNumber { get; set; }

        /// <summary>
        /// A missing API reads as 0.
        /// </summary>
        [XmlAttribute]
        public uint API { get; set; }
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class BuiltInSubmoduleItemT : SubmoduleItemBaseT
    {
        [XmlAttribute]
        public string FixedInSubslots { get; set; }
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class SubmoduleItemT : SubmoduleItemBaseT
    {
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class SubmoduleItemBaseTIOData
    {
        public IODataT Input { get; set; }

        public IODataT Output { get; set; }
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class IODataT
    {
        /// <summary>
        /// XmlElement on an array means DataItem elements repeat directly under Input or Output,
        /// with no wrapper.
        /// </summary>
        [XmlElement("DataItem")]
        public IODataTDataItem[] DataItem { get; set; }
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class IODataTDataItem
    {
        [XmlElement("BitDataItem")]
        public IODataTDataItemBitDataItem[] BitDataItem { get; set; }

        [XmlAttribute]
        public string DataType { get; set; }

        [XmlAttribute]
        public ushort Length { get; set; }

        [XmlAttribute]
        public bool UseAsBits { get; set; }

        [XmlAttribute]
        public string TextId { get; set; }
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class IODataTDataItemBitDataItem
    {
        /// <summary>
        /// A byte, so an offset above 255 makes deserialization fail.
        /// </summary>
        [XmlAttribute]
        public byte BitOffset { get; set; }

        [XmlAttribute]
        public string TextId { get; set; }
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class SubmoduleItemBaseTRecordDataList
    {
        [XmlElement("ParameterRecordDataItem")]
        public ParameterRecordDataT[] ParameterRecordDataItem { get; set; }

        public F_ParameterRecordDataT F_ParameterRecordDataItem { get; set; }
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class ParameterRecordDataT
    {
        public ExternalTextRefT Name { get; set; }

        /// <summary>
        /// The Const and Ref elements in file order.
        /// </summary>
        [XmlElement("Const", typeof(RecordDataConstT))]
        [XmlElement("Ref", typeof(RecordDataRefT))]
        public object[] Items { get; set; }

        [XmlArrayItem("MenuItem", IsNullable = false)]
        public MenuItemT[] MenuList { get; set; }

        /// <summary>
        /// Kept as text here, while F_ParameterRecordDataT.Index is a ushort that must parse.
        /// </summary>
        [XmlAttribute]
        public string Index { get; set; }

        /// <summary>
        /// A missing Length or TransferSequence reads as 0.
        /// </summary>
        [XmlAttribute]
        public uint Length { get; set; }

        [XmlAttribute]
        public ushort TransferSequence { get; set; }
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class RecordDataConstT
    {
        [XmlAttribute]
        public uint ByteOffset { get; set; }

        [XmlAttribute]
        public string Data { get; set; }
    }

    /// <summary>
    /// Placement and type of a value inside a record.
    /// </summary>
    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class ValueItemReferenceT
    {
        [XmlAttribute]
        public string ValueItemTarget { get; set; }

        [XmlAttribute]
        public uint ByteOffset { get; set; }

        /// <summary>
        /// BitOffset is parsed as an int, while BitLength and Length stay text, so only this offset
        /// can fail when reading.
        /// </summary>
        [XmlAttribute]
        public int BitOffset { get; set; }

        [XmlAttribute]
        public string BitLength { get; set; }

        [XmlAttribute]
        public string DataType { get; set; }

        [XmlAttribute]
        public string Length { get; set; }

        [XmlAttribute]
        public string TextId { get; set; }
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class RecordDataRefT : ValueItemReferenceT
    {
        [XmlAttribute]
        public string DefaultValue { get; set; }

        [XmlAttribute]
        public string AllowedValues { get; set; }

        /// <summary>
        /// XmlSerializer sets only the attributes it finds, so the initializer survives when one is
        /// absent. A missing Changeable or Visible reads as true.
        /// </summary>
        [XmlAttribute]
        public bool Changeable { get; set; } = true;

        [XmlAttribute]
        public bool Visible { get; set; } = true;

        [XmlAttribute]
        public string ID { get; set; }
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class MenuItemT
    {
        public ExternalTextRefT Name { get; set; }

        /// <summary>
        /// ParameterRef and MenuRef elements share one array, in file order, and are told apart by
        /// type.
        /// </summary>
        [XmlElement("ParameterRef", typeof(ParameterRefT))]
        [XmlElement("MenuRef", typeof(MenuRefT))]
        public object[] Items { get; set; }

        [XmlAttribute]
        public string ID { get; set; }
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class ParameterRefT
    {
        [XmlAttribute]
        public string ParameterTarget { get; set; }
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class MenuRefT
    {
        [XmlAttribute]
        public string MenuTarget { get; set; }
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class ValueItemT
    {
        public ExternalTextRefT Help { get; set; }

        [XmlArrayItem("Assign", IsNullable = false)]
        public ValueAssignmentsTAssign[] Assignments { get; set; }

        [XmlAttribute]
        public string ID { get; set; }
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class ValueAssignmentsTAssign
    {
        [XmlAttribute]
        public string Content { get; set; }

        [XmlAttribute]
        public string TextId { get; set; }
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class ChannelDiagItemT
    {
        public ExternalTextRefT Name { get; set; }

        public ExternalTextRefT Help { get; set; }

        [XmlArrayItem("ExtChannelDiagItem", IsNullable = false)]
        public ExtChannelDiagItemT[] ExtChannelDiagList { get; set; }

        [XmlAttribute]
        public ushort ErrorType { get; set; }
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class SystemDefinedChannelDiagItemT
    {
        [XmlAttribute]
        public ushort ErrorType { get; set; }

        [XmlAttribute]
        public uint API { get; set; }
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class ProfileChannelDiagItemT
    {
        public ExternalTextRefT Name { get; set; }

        public ExternalTextRefT Help { get; set; }

        /// <summary>
        /// Unlike ChannelDiagItemT.ExtChannelDiagList, this is object[], so its items need a cast.
        /// </summary>
        [XmlArrayItem("ExtChannelDiagItem", typeof(ExtChannelDiagItemT), IsNullable = false)]
        public object[] ExtChannelDiagList { get; set; }

        [XmlAttribute]
        public ushort ErrorType { get; set; }

        [XmlAttribute]
        public uint API { get; set; }
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class ExtChannelDiagItemT
    {
        public ExternalTextRefT Name { get; set; }

        public ExternalTextRefT Help { get; set; }

        [XmlAttribute]
        public ushort ErrorType { get; set; }
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class UnitDiagTypeItemT
    {
        /// <summary>
        /// Ref elements repeat directly under the item, with no wrapper.
        /// </summary>
        [XmlElement("Ref")]
        public UnitDiagTypeItemTRef[] Ref { get; set; }

        [XmlAttribute]
        public ushort UserStructureIdentifier { get; set; }
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class UnitDiagTypeItemTRef
    {
        [XmlAttribute]
        public uint ByteOffset { get; set; }

        [XmlAttribute]
        public string DataType { get; set; }

        [XmlAttribute]
        public string TextId { get; set; }
    }

    /// <summary>
    /// The safety (PROFIsafe) parameter record of a submodule.
    /// </summary>
    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class F_ParameterRecordDataT
    {
        public F_ParameterRecordDataTF_Check_iPar F_Check_iPar { get; set; }

        public F_ParameterRecordDataTF_SIL F_SIL { get; set; }

        public F_ParameterRecordDataTF_CRC_Length F_CRC_Length { get; set; }

        public F_ParameterRecordDataTF_CRC_Seed F_CRC_Seed { get; set; }

        public F_ParameterRecordDataTF_Block_ID F_Block_ID { get; set; }

        public F_ParameterRecordDataTF_Par_Version F_Par_Version { get; set; }

        public F_ParameterRecordDataTF_Source_Add F_Source_Add { get; set; }

        public F_ParameterRecordDataTF_Dest_Add F_Dest_Add { get; set; }

        public F_ParameterRecordDataTF_WD_Time F_WD_Time { get; set; }

        /// <summary>
        /// Shares the type of F_WD_Time, so it gets the same default when its DefaultValue is
        /// absent.
        /// </summary>
        public F_ParameterRecordDataTF_WD_Time F_WD_Time_2 { get; set; }

        public F_ParameterRecordDataTF_iPar_CRC F_iPar_CRC { get; set; }

        public F_ParameterRecordDataTF_Par_CRC F_Par_CRC { get; set; }

        public F_ParameterRecordDataTF_Passivation F_Passivation { get; set; }

        [XmlAttribute]
        public ushort Index { get; set; }

        [XmlAttribute]
        public ushort TransferSequence { get; set; }

        /// <summary>
        /// Parsed as a ushort, so an out-of-range value fails deserialization.
        /// </summary>
        [XmlAttribute]
        public ushort F_ParamDescCRC { get; set; }

        [XmlAttribute]
        public string F_SupportedParameters { get; set; }

        [XmlAttribute]
        public bool ChangeableWithBump { get; set; }
    }

    /// <summary>
    /// Allowed values and flags every safety parameter element has.
    /// </summary>
    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class F_ParameterT
    {
        [XmlAttribute]
        public string AllowedValues { get; set; }

        /// <summary>
        /// No initializer, so a missing Changeable reads as false here, whereas
        /// RecordDataRefT.Changeable reads as true.
        /// </summary>
        [XmlAttribute]
        public bool Changeable { get; set; }

        /// <summary>
        /// A missing Visible reads as true.
        /// </summary>
        [XmlAttribute]
        public bool Visible { get; set; } = true;
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class F_ParameterRecordDataTF_Check_iPar : F_ParameterT
    {
        /// <summary>
        /// Each subclass sets the value that stands when the file leaves DefaultValue out.
        /// </summary>
        [XmlAttribute]
        public string DefaultValue { get; set; } = "NoCheck";
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class F_ParameterRecordDataTF_SIL : F_ParameterT
    {
        [XmlAttribute]
        public string DefaultValue { get; set; } = "SIL3";
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class F_ParameterRecordDataTF_CRC_Length : F_ParameterT
    {
        [XmlAttribute]
        public string DefaultValue { get; set; } = "3-Byte-CRC";
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class F_ParameterRecordDataTF_CRC_Seed : F_ParameterT
    {
        [XmlAttribute]
        public string DefaultValue { get; set; } = "CRC-Seed24/32";
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class F_ParameterRecordDataTF_Block_ID : F_ParameterT
    {
        /// <summary>
        /// A numeric default must still parse when present in the file; a value that does not fit
        /// the type fails deserialization.
        /// </summary>
        [XmlAttribute]
        public ushort DefaultValue { get; set; } = 0;
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class F_ParameterRecordDataTF_Par_Version : F_ParameterT
    {
        [XmlAttribute]
        public ushort DefaultValue { get; set; } = 1;
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class F_ParameterRecordDataTF_Source_Add : F_ParameterT
    {
        [XmlAttribute]
        public ushort DefaultValue { get; set; } = 1;
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class F_ParameterRecordDataTF_Dest_Add : F_ParameterT
    {
        [XmlAttribute]
        public ushort DefaultValue { get; set; } = 1;
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class F_ParameterRecordDataTF_WD_Time : F_ParameterT
    {
        [XmlAttribute]
        public ushort DefaultValue { get; set; } = 150;
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class F_ParameterRecordDataTF_iPar_CRC : F_ParameterT
    {
        [XmlAttribute]
        public uint DefaultValue { get; set; } = 0;
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class F_ParameterRecordDataTF_Par_CRC : F_ParameterT
    {
        [XmlAttribute]
        public ushort DefaultValue { get; set; } = 53356;
    }

    [XmlType(Namespace = DeviceProfileNamespace.Uri)]
    public class F_ParameterRecordDataTF_Passivation : F_ParameterT
    {
        [XmlAttribute]
        public string DefaultValue { get; set; } = "Device/Module";
    }
}
