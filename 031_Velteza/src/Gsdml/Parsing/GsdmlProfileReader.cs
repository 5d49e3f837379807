using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Velteza.Gsdml.Domain;
using Velteza.Gsdml.Domain.Base.Attributes;
using Velteza.Gsdml.Domain.Factories;
using Velteza.Gsdml.Domain.Interfaces;
using Velteza.Gsdml.Domain.Model;
using Velteza.Gsdml.Profiles.Utils;

namespace Velteza.Gsdml.Parsing
{
    /// <summary>
    /// Reads a GSDML file into the host's domain objects, which it creates through the host's chain of creators.
    /// </summary>
    public class GsdmlProfileReader
    {
        private readonly IGsdmlTypeCreator creator;

        public GsdmlProfileReader(IGsdmlTypeCreator creator)
        {
            this.creator = creator;
        }

        /// <summary>
        /// Loads a file: device, head modules (DAPs) and modules. Throws when the file is no GSDML file.
        /// </summary>
        public GsdmlProfile Read(string filePath, CultureInfo culture)
        {
            var document = XDocument.Load(filePath);
            var body = document.Root.Child("ProfileBody");
            var process = body.Child("ApplicationProcess");
            // A file counts as GSDML only when its root is ISO15745Profile and ProfileBody holds
            // an ApplicationProcess. Anything else ends the read with InvalidDataException, which
            // AddFile turns into an error entry.
            if (document.Root.Name.LocalName != "ISO15745Profile" || process == null)
            {
                throw new InvalidDataException("Not a GSDML file: " + filePath);
            }

            // The last write time becomes FileDate, which picks the newest of several files of one
            // device when none is the default.
            var profile = new GsdmlProfile(filePath, process, File.GetLastWriteTime(filePath));
            // Texts must be filled before any Text lookup, since the device info text and every
            // module, submodule and parameter name below resolve through them.
            profile.Texts = ReadTexts(process, culture);

            var identity = body.Child("DeviceIdentity");
            var family = body.Child("DeviceFunction").Child("Family");
            var device = creator.Create<IGsdmlDevice>();
            device.VendorId = (ushort)ProfileValueUtils.ParseNumber(identity.Attr("VendorID"));
            device.DeviceId = (ushort)ProfileValueUtils.ParseNumber(identity.Attr("DeviceID"));
            device.VendorName = identity.Child("VendorName").Attr("Value");
            device.InfoTextId = identity.Child("InfoText").Attr("TextId");
            device.InfoText = profile.Text(device.InfoTextId);
            device.MainFamily = family.Attr("MainFamily");
            device.ProductFamily = family.Attr("ProductFamily");
            device.FilePath = filePath;
            device.FileDate = profile.FileDate;
            profile.Device = device;

            // Head modules are read first and become the keys of UseableModuleIds. Being a key is
            // what marks a module as a DAP for order numbers, the device name and the manager's
            // lookups. The value holds ModuleItemTarget ids, matched later against module Id.
            var daps = process.Child("DeviceAccessPointList").Children("DeviceAccessPointItem").ToList();
            foreach (var dap in daps)
            {
                var module = ReadModule(profile, dap);
                profile.UseableModuleIds[module] = dap.Child("UseableModules").Children("ModuleItemRef").Select(p => p.Attr("ModuleItemTarget")).ToList();
            }
            // Plain modules are added after the DAPs and get no UseableModuleIds entry.
            foreach (var item in process.Child("ModuleList").Children("ModuleItem"))
            {
                ReadModule(profile, item);
            }

            // Order numbers come from DAPs only; empty ones are dropped, duplicates removed and
            // the rest sorted.
            device.OrderNumbers = profile.Modules.Where(p => profile.UseableModuleIds.ContainsKey(p) && !string.IsNullOrEmpty(p.OrderNumber))
                .Select(p => p.OrderNumber).Distinct().OrderBy(p => p).ToList();
            // The first DAP read names the device and gives its image. A file without DAPs falls
            // back to the vendor name and no image.
            var firstDap = profile.Modules.FirstOrDefault(p => profile.UseableModuleIds.ContainsKey(p));
            device.DeviceName = firstDap != null ? firstDap.Name : device.VendorName;
            device.DeviceImage = firstDap != null ? firstDap.ModuleImage : null;
            return profile;
        }

        /// <summary>
        /// The texts of the file in the language of <paramref name="culture"/>; texts missing there come
        /// from the primary (English) language.
        /// </summary>
        public static IDictionary<string, string> ReadTexts(XElement process, CultureInfo culture)
        {
            // Primary texts go in first, and the chosen language then overwrites matching TextIds,
            // so an id absent from that language keeps its primary text.
            var texts = new Dictionary<string, string>();
            var list = process.Child("ExternalTextList");
            foreach (var text in list.Child("PrimaryLanguage").Children("Text"))
            {
                texts[text.Attr("TextId")] = text.Attr("Value");
            }

            // Languages match on the two-letter name, so a culture of de-AT looks for xml:lang
            // "de".
            var language = culture == null ? null : list.Children("Language").FirstOrDefault(p => (string)p.Attribute(XNamespace.Xml + "lang") == culture.TwoLetterISOLanguageName);
            foreach (var text in language.Children("Text"))
            {
                texts[text.Attr("TextId")] = text.Attr("Value");
            }
            return texts;
        }

        /// <summary>
        /// Serves both DeviceAccessPointItem and ModuleItem elements and adds the result to
        /// profile.Modules and ModuleElements. A missing ID, name TextId or category ref becomes an
        /// empty string.
        /// </summary>
        private IGsdmlModule ReadModule(GsdmlProfile profile, XElement element)
        {
            var info = element.Child("ModuleInfo");
            var module = creator.Create<IGsdmlModule>();
            module.Id = element.Attr("ID") ?? string.Empty;
            module.ModuleIdentNumber = ProfileValueUtils.ParseNumber(element.Attr("ModuleIdentNumber"));
            module.NameId = info.Child("Name").Attr("TextId") ?? string.Empty;
            module.Name = profile.Text(module.NameId);
            module.InfoText = profile.Text(info.Child("InfoText").Attr("TextId"));
            module.OrderNumber = info.Child("OrderNumber").Attr("Value");
            module.SoftwareRelease = info.Child("SoftwareRelease").Attr("Value");
            module.CategoryId = info.Attr("CategoryRef") ?? string.Empty;
            module.SubCategoryId = info.Attr("SubCategory1Ref") ?? string.Empty;
            // Category names go through CategoryList: CategoryRef names a CategoryItem ID, whose
            // TextId gives the text.
            module.CategoryName = profile.Text(CategoryTextId(profile, module.CategoryId));
            module.SubCategoryName = profile.Text(CategoryTextId(profile, module.SubCategoryId));
            module.PhysicalSlots = ProfileValueUtils.ParseValueList(element.Attr("PhysicalSlots"));
            module.FixedInSlots = ProfileValueUtils.ParseValueList(element.Attr("FixedInSlots"));
            module.AllowedInSlots = ProfileValueUtils.ParseValueList(element.Attr("AllowedInSlots"));
            module.PhysicalSubSlots = ProfileValueUtils.ParseValueList(element.Attr("PhysicalSubslots"));
            module.ModuleImage = GraphicFile(profile, element);
            // Every module read from a file is marked as having GSDML data.
            module.IsGsdmlAvailable = true;

            var ioConfig = element.Child("IOConfigData");
            module.MaxApplicationInputLength = (ushort)ProfileValueUtils.ParseNumber(ioConfig.Attr("MaxApplicationInputLength"));
            module.MaxApplicationOutputLength = (ushort)ProfileValueUtils.ParseNumber(ioConfig.Attr("MaxApplicationOutputLength"));
            module.ApplicationLengthIncludesIOxS = ioConfig.Attr("ApplicationLengthIncludesIOxS") == "true";

            var submodules = element.Child("VirtualSubmoduleList").Children("VirtualSubmoduleItem").ToList();
            // The presence of a SystemDefinedSubmoduleList alone makes the module an interface
            // module.
            module.IsInterfaceModule = element.Child("SystemDefinedSubmoduleList") != null;
            // One PROFIsafe virtual submodule is enough to mark the whole module fail-safe.
            module.IsFailSafe = submodules.Any(p => p.Attr("PROFIsafeSupported") == "true");
            // The module API is that of the first virtual submodule; with none it is the default
            // of the number type, zero.
            module.Api = submodules.Select(p => ProfileValueUtils.ParseNumber(p.Attr("API"))).FirstOrDefault();

            // Virtual submodules are read with the useable flag off; those reached through
            // UseableSubmodules get it on.
            var gsdmlSubmodules = submodules.Select(p => ReadSubmodule(profile, p, false)).ToList();
            module.AddSubmodulesRange(gsdmlSubmodules);
            module.NumberOfSubmodules = (uint)gsdmlSubmodules.Count;
            // At most one group per module, and only when it has virtual submodules. The group
            // takes the module id and the ident number of the first submodule. Each item takes the
            // module order number (empty when null) but the submodule's own name.
            if (gsdmlSubmodules.Any())
            {
                var items = creator.Create<IGsdmlVirtualSubmoduleItems>();
                items.Id = module.Id;
                items.OrderNumber = module.OrderNumber ?? string.Empty;
                items.ModuleId = module.Id;
                items.ModuleName = module.Name;
                items.SubmoduleIdentNumber = gsdmlSubmodules[0].SubmoduleIdentNumber;
                foreach (var submodule in gsdmlSubmodules)
                {
                    var item = creator.Create<IGsdmlVirtualSubmoduleItem>();
                    item.Id = submodule.Id;
                    item.OrderNumber = module.OrderNumber ?? string.Empty;
                    item.ModuleId = module.Id;
                    item.ModuleName = submodule.Name;
                    item.SubmoduleIdentNumber = submodule.SubmoduleIdentNumber;
                    item.FixedInSubslots = submodule.FixedInSubslots;
                    item.Api = submodule.Api;
                    item.Submodule = submodule;
                    items.AddVirtualSubmoduleItem(item);
                }
                module.AddVirtualSubmoduleItemsRange(new List<IGsdmlVirtualSubmoduleItems> { items });
            }

            // Each subslot lists the useable submodules whose AllowedInSubslots contains its
            // number.
            var subslots = new List<IGsdmlSubslotItem>();
            foreach (var subslotElement in element.Child("SubslotList").Children("SubslotItem"))
            {
                var subslot = creator.Create<IGsdmlSubslotItem>();
                subslot.SubslotNumber = (ushort)ProfileValueUtils.ParseNumber(subslotElement.Attr("SubslotNumber"));
                subslot.TextId = subslotElement.Attr("TextId");
                subslot.Name = profile.Text(subslot.TextId);
                subslot.AddUseableSubmodulesRange(UseableSubmodules(profile, element, subslot.SubslotNumber));
                subslots.Add(subslot);
            }
            module.AddSubslotRange(subslots);

            // The XML element is kept next to the module so IO data and parameter records can be
            // read from it on demand.
            profile.Modules.Add(module);
            profile.ModuleElements[module] = element;
            return module;
        }

        /// <summary>
        /// A reference is added even when its target is not in SubmoduleList, and then has no
        /// Submodule. The same target is read anew for each subslot it is allowed in.
        /// </summary>
        private IList<IGsdmlUseableSubmoduleItem> UseableSubmodules(GsdmlProfile profile, XElement moduleElement, ushort subslotNumber)
        {
            var result = new List<IGsdmlUseableSubmoduleItem>();
            foreach (var reference in moduleElement.Child("UseableSubmodules").Children("SubmoduleItemRef"))
            {
                var allowed = ProfileValueUtils.ParseValueList(reference.Attr("AllowedInSubslots"));
                if (!allowed.Contains(subslotNumber))
                {
                    continue;
                }

                var target = reference.Attr("SubmoduleItemTarget");
                var submoduleElement = profile.Root.Child("SubmoduleList").Children("SubmoduleItem").FirstOrDefault(p => p.Attr("ID") == target);
                var item = creator.Create<IGsdmlUseableSubmoduleItem>();
                item.SubmoduleItemTarget = target;
                item.AllowedInSubslots = allowed.Select(p => (uint)p).ToList();
                item.UsedInSubslots = ProfileValueUtils.ParseValueList(reference.Attr("UsedInSubslots")).Select(p => (uint)p).ToList();
                if (submoduleElement != null)
                {
                    item.Submodule = ReadSubmodule(profile, submoduleElement, true);
                }
                result.Add(item);
            }
            return result;
        }

        private IGsdmlSubmodule ReadSubmodule(GsdmlProfile profile, XElement element, bool useable)
        {
            var submodule = creator.Create<IGsdmlSubmodule>();
            submodule.Id = element.Attr("ID");
            submodule.Api = ProfileValueUtils.ParseNumber(element.Attr("API"));
            submodule.SubmoduleIdentNumber = ProfileValueUtils.ParseNumber(element.Attr("SubmoduleIdentNumber"));
            submodule.TextId = element.Child("ModuleInfo").Child("Name").Attr("TextId");
            submodule.Name = profile.Text(submodule.TextId);
            submodule.IsUseableSubmodule = useable;
            submodule.PROFIsafeSupported = element.Attr("PROFIsafeSupported") == "true";
            submodule.FixedInSubslots = ProfileValueUtils.ParseValueList(element.Attr("FixedInSubslots"));
            submodule.AllowedInSubSlots = ProfileValueUtils.ParseValueList(element.Attr("AllowedInSubslots"));
            submodule.UsedInSubslots = ProfileValueUtils.ParseValueList(element.Attr("UsedInSubslots"));
            // The isochrone flag is set only when the created submodule already carries an
            // IsochroneMode object; otherwise the element's IsochroneMode is not read.
            if (submodule.IsochroneMode != null)
            {
                submodule.IsochroneMode.IsochroneModeRequired = element.Child("IsochroneMode").Attr("IsochroneModeRequired") == "true";
            }
            return submodule;
        }

        /// <summary>
        /// Null when no CategoryItem has this ID.
        /// </summary>
        private static string CategoryTextId(GsdmlProfile profile, string categoryId)
        {
            return profile.Root.Child("CategoryList").Children("CategoryItem").Where(p => p.Attr("ID") == categoryId).Select(p => p.Attr("TextId")).FirstOrDefault();
        }

        /// <summary>
        /// Only the first GraphicItemRef counts. A GraphicFile of "pic" gives "pic.bmp", and no
        /// graphic gives null.
        /// </summary>
        private static string GraphicFile(GsdmlProfile profile, XElement element)
        {
            var graphicId = element.Child("Graphics").Children("GraphicItemRef").Select(p => p.Attr("GraphicItemTarget")).FirstOrDefault();
            var file = profile.Root.Child("GraphicsList").Children("GraphicItem").Where(p => p.Attr("ID") == graphicId).Select(p => p.Attr("GraphicFile")).FirstOrDefault();
            return string.IsNullOrEmpty(file) ? null : file + ".bmp";
        }

        /// <summary>
        /// IO data of the given submodule elements, one after the other.
        /// </summary>
        public IGsdmlIoData ReadIoData(GsdmlProfile profile, IEnumerable<XElement> submodules)
        {
            // Submodules without IOData are skipped. IOPS and IOCS lengths default to 1 and are
            // overwritten by each submodule, so the last one wins. Data items, channels and sizes
            // add up: inputs of 2 and 4 bytes in two submodules add 6 to InputDataSize.
            var ioData = creator.Create<IGsdmlIoData>();
            foreach (var ioElement in submodules.Select(p => p.Child("IOData")).Where(p => p != null))
            {
                ioData.IOPS_Length = (int)ProfileValueUtils.ParseNumber(ioElement.Attr("IOPS_Length") ?? "1");
                ioData.IOCS_Length = (int)ProfileValueUtils.ParseNumber(ioElement.Attr("IOCS_Length") ?? "1");
                var input = ReadDataItems(profile, ioElement.Child("Input"));
                var output = ReadDataItems(profile, ioElement.Child("Output"));
                ioData.AddInputRange(input);
                ioData.AddOutputRange(output);
                ioData.InputDataSize += input.Sum(p => p.Length);
                ioData.OutputDataSize += output.Sum(p => p.Length);
                ioData.AddInputChannelsRange(ReadChannels(ioElement.Child("Input")));
                ioData.AddOutputChannelsRange(ReadChannels(ioElement.Child("Output")));
            }
            return ioData;
        }

        private IList<IGsdmlDataItem> ReadDataItems(GsdmlProfile profile, XElement direction)
        {
            var result = new List<IGsdmlDataItem>();
            foreach (var element in direction.Children("DataItem"))
            {
                var item = creator.Create<IGsdmlDataItem>();
                item.DataType = GsdmlDataTypeAttribute.Find(element.Attr("DataType"), false);
                // A Length attribute wins over the length of the data type.
                item.Length = (ushort)(element.Attr("Length") != null ? (int)ProfileValueUtils.ParseNumber(element.Attr("Length")) : item.DataType.DataTypeLength());
                item.UseAsBits = element.Attr("UseAsBits") == "true";
                item.TextId = element.Attr("TextId");
                item.Description = profile.Text(item.TextId);
                foreach (var bitElement in element.Children("BitDataItem"))
                {
                    var bit = creator.Create<IGsdmlBitDataItem>();
                    bit.BitOffset = (byte)ProfileValueUtils.ParseNumber(bitElement.Attr("BitOffset"));
                    bit.TextId = bitElement.Attr("TextId");
                    bit.Description = profile.Text(bit.TextId);
                    item.AddBitDataItem(bit);
                }
                result.Add(item);
            }
            return result;
        }

        private IList<IGsdmlChannel> ReadChannels(XElement direction)
        {
            var result = new List<IGsdmlChannel>();
            foreach (var element in direction.Children("Channel"))
            {
                var channel = creator.Create<IGsdmlChannel>();
                var data = creator.Create<IGsdmlChannelData>();
                data.BitOffset = (ushort)ProfileValueUtils.ParseNumber(element.Child("Data").Attr("BitOffset"));
                // A missing BitLength means one bit.
                data.BitLength = (ushort)ProfileValueUtils.ParseNumber(element.Child("Data").Attr("BitLength") ?? "1");
                channel.Data = data;
                var qualityElement = element.Child("Quality");
                if (qualityElement != null)
                {
                    var quality = creator.Create<IGsdmlChannelQuality>();
                    quality.BitOffset = (ushort)ProfileValueUtils.ParseNumber(qualityElement.Attr("BitOffset"));
                    quality.OppositeDirection = qualityElement.Attr("OppositeDirection") == "true";
                    // Format is 1 for "Qualifier" and 0 for any other value or none.
                    quality.Format = (byte)(qualityElement.Attr("Format") == "Qualifier" ? 1 : 0);
                    channel.Quality = quality;
                }
                result.Add(channel);
            }
            return result;
        }

        /// <summary>
        /// Parameter records (ParameterRecordDataItem) of the given submodule elements.
        /// </summary>
        public IGsdmlModuleConfigurationRecords ReadRecords(GsdmlProfile profile, IGsdmlModule module, IEnumerable<XElement> submodules)
        {
            var records = creator.Create<IGsdmlModuleConfigurationRecords>();
            // The ident number is written as eight upper-case hex digits, so 42 gives
            // "0x0000002A".
            records.ModuleIdentNumber = "0x" + module.ModuleIdentNumber.ToString("X8");
            records.ModuleDescription = module.Name;
            // Records of all given submodules go into one collection, in submodule order.
            foreach (var submodule in submodules)
            {
                foreach (var recordElement in submodule.Child("RecordDataList").Children("ParameterRecordDataItem"))
                {
                    records.AddRecord(ReadRecord(profile, submodule, recordElement));
                }
            }
            return records;
        }

        private IGsdmlModuleConfigurationRecord ReadRecord(GsdmlProfile profile, XElement submodule, XElement element)
        {
            var record = creator.Create<IGsdmlModuleConfigurationRecord>();
            record.SubmoduleIdentNumber = ProfileValueUtils.ParseNumber(submodule.Attr("SubmoduleIdentNumber"));
            record.ModuleItemId = submodule.Attr("ID") ?? string.Empty;
            record.Index = (int)ProfileValueUtils.ParseNumber(element.Attr("Index"));
            record.Length = (int)ProfileValueUtils.ParseNumber(element.Attr("Length"));
            record.TransferSequence = (int)ProfileValueUtils.ParseNumber(element.Attr("TransferSequence"));
            record.Name = profile.Text(element.Child("Name").Attr("TextId"));

            // The record starts with the constant bytes (Const, "0x01,0x02" at ByteOffset); the parameters are set on top.
            var data = new byte[record.Length];
            // The copy is clipped to the record: with Length 4, ByteOffset 3 and Data "0x01,0x02",
            // only 0x01 lands, at index 3. Later Const elements overwrite earlier ones where they
            // overlap.
            foreach (var constant in element.Children("Const"))
            {
                var offset = (int)ProfileValueUtils.ParseNumber(constant.Attr("ByteOffset"));
                // Empty entries are dropped, so "0x01,,0x02" gives two bytes.
                var bytes = (constant.Attr("Data") ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(p => (byte)ProfileValueUtils.ParseNumber(p)).ToArray();
                Array.Copy(bytes, 0, data, offset, Math.Min(bytes.Length, Math.Max(0, data.Length - offset)));
            }
            record.Data = data;

            foreach (var reference in element.Children("Ref"))
            {
                record.AddParameter(ReadParameter(profile, reference));
            }
            return record;
        }

        private IGsdmlModuleParameter ReadParameter(GsdmlProfile profile, XElement reference)
        {
            var parameter = creator.Create<IGsdmlModuleParameter>();
            parameter.Id = reference.Attr("ID") ?? string.Empty;
            parameter.TextId = reference.Attr("TextId") ?? string.Empty;
            parameter.Description = profile.Text(parameter.TextId);
            parameter.DataType = GsdmlDataTypeAttribute.Find(reference.Attr("DataType"), true);
            parameter.ByteOffset = ProfileValueUtils.ParseNumber(reference.Attr("ByteOffset"));
            parameter.BitOffset = (byte)ProfileValueUtils.ParseNumber(reference.Attr("BitOffset"));
            parameter.BitLength = (int)ProfileValueUtils.ParseNumber(reference.Attr("BitLength") ?? "1");
            parameter.Length = (ushort)ProfileValueUtils.ParseNumber(reference.Attr("Length"));
            // Changeable and Visible are true unless the attribute is exactly "false".
            parameter.Changeable = reference.Attr("Changeable") != "false";
            parameter.Visible = reference.Attr("Visible") != "false";
            parameter.ValueItemTarget = reference.Attr("ValueItemTarget") ?? string.Empty;

            // Keys are the display texts and values the raw contents. Two assignments with the
            // same text keep the later content.
            var allowedValues = creator.Create<IDictionary<string, string>>();
            var valueItem = profile.Root.Child("ValueList").Children("ValueItem").FirstOrDefault(p => p.Attr("ID") == parameter.ValueItemTarget);
            parameter.Help = profile.Text(valueItem.Child("Help").Attr("TextId"));
            var allowed = reference.Attr("AllowedValues");
            var allowedSet = allowed != null ? ProfileValueUtils.ParseValueList(allowed) : null;
            foreach (var assign in valueItem.Child("Assignments").Children("Assign"))
            {
                // Only contents in the reference's AllowedValues are offered, when it names some.
                var content = assign.Attr("Content");
                if (allowedSet == null || allowedSet.Contains((int)ProfileValueUtils.ParseNumber(content)))
                {
                    allowedValues[profile.Text(assign.Attr("TextId"))] = content;
                }
            }
            parameter.AllowedValues = allowedValues;
            // LimitedAllowedValues always starts empty here.
            parameter.LimitedAllowedValues = creator.Create<IDictionary<string, string>>();

            double lower;
            double upper;
            // The bounds come from the same AllowedValues string. When it holds no range, they
            // keep what the creator set.
            if (ProfileValueUtils.TryParseBounds(allowed, out lower, out upper))
            {
                parameter.LowerValueBound = lower;
                parameter.UpperValueBound = upper;
            }

            // The default value is the content the record's bytes hold, as the values of AllowedValues are.
            parameter.DefaultValue = reference.Attr("DefaultValue");
            parameter.Value = parameter.DefaultValue;
            return parameter;
        }

        /// <summary>
        /// The text of a channel error type (ExtErrorType null) or of an extended channel error type.
        /// Profile specific items of the given API come before the general ones.
        /// </summary>
        public IGsdmlChannelError ReadChannelError(GsdmlProfile profile, ushort errorType, ushort? extErrorType, uint api)
        {
            var list = profile.Root.Child("ChannelDiagList");
            // Search order is profile-specific items of the given API, then ChannelDiagItem, then
            // SystemDefinedChannelDiagItem. The first with a matching ErrorType wins.
            var items = list.Children("ProfileChannelDiagItem").Where(p => ProfileValueUtils.ParseNumber(p.Attr("API")) == api)
                .Concat(list.Children("ChannelDiagItem")).Concat(list.Children("SystemDefinedChannelDiagItem"))
                .Where(p => ProfileValueUtils.ParseNumber(p.Attr("ErrorType")) == errorType);
            var item = items.FirstOrDefault();
            // An extended type is searched only under that first item. No match there gives null,
            // with no look into later items. On a match, the texts come from the extended item.
            if (item != null && extErrorType.HasValue)
            {
                item = item.Child("ExtChannelDiagList").Children("ExtChannelDiagItem").FirstOrDefault(p => ProfileValueUtils.ParseNumber(p.Attr("ErrorType")) == extErrorType.Value);
            }
            if (item == null)
            {
                return null;
            }

            var error = creator.Create<IGsdmlChannelError>();
            error.ErrorText = profile.Text(item.Child("Name").Attr("TextId"));
            error.HelpText = profile.Text(item.Child("Help").Attr("TextId"));
            foreach (var dataElement in item.Child("ExtChannelAddValue").Children("DataItem"))
            {
                var data = creator.Create<IGsdmlExtChannelDataItem>();
                data.Id = dataElement.Attr("Id");
                data.DataType = dataElement.Attr("DataType");
                data.BitOffset = (int)ProfileValueUtils.ParseNumber(dataElement.Attr("BitOffset"));
                data.BitLength = (int)ProfileValueUtils.ParseNumber(dataElement.Attr("BitLength"));
                data.Name = profile.Text(dataElement.Attr("TextId"));
                error.AddExtChannelAddValueItem(data);
            }
            return error;
        }

        /// <summary>
        /// Format of the unit diagnosis with the given user structure identifier (its first Ref).
        /// </summary>
        public IGsdmlManufacturerSpecificDiagnosis ReadManufacturerSpecificDiagnosis(GsdmlProfile profile, ushort structureIdentifier)
        {
            var item = profile.Root.Child("UnitDiagTypeList").Children("UnitDiagTypeItem")
                .FirstOrDefault(p => ProfileValueUtils.ParseNumber(p.Attr("UserStructureIdentifier")) == structureIdentifier);
            if (item == null)
            {
                return null;
            }

            var reference = item.Child("Ref");
            var diagnosis = creator.Create<IGsdmlManufacturerSpecificDiagnosis>();
            // The name comes from the first Ref when there is one, else from the item's own Name.
            diagnosis.Name = profile.Text(reference != null ? reference.Attr("TextId") : item.Child("Name").Attr("TextId"));
            diagnosis.DataType = reference.Attr("DataType");
            diagnosis.ByteOffset = ProfileValueUtils.ParseNumber(reference.Attr("ByteOffset"));
            diagnosis.BitOffset = (byte)ProfileValueUtils.ParseNumber(reference.Attr("BitOffset"));
            diagnosis.BitLength = (int)ProfileValueUtils.ParseNumber(reference.Attr("BitLength"));
            return diagnosis;
        }
    }
}
