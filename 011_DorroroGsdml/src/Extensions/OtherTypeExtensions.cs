/*
 * Gives null-tolerant access to parts of the parsed device description and turns slot-range text
 * into sets of slot numbers. Most getters return the stored array or object, or a new empty one
 * when it is null, so callers can chain them without null checks, as in
 * submodule.GetIoData().GetInputIoData().GetDataItems(). The slot methods pass their text to one
 * of two private parsers with different rules. GetPhysicalSlots treats empty text as slot 1 and
 * reads each token's first and last number. GetAllowedSlots treats empty text as no slots and
 * skips tokens whose first number is zero or less.
 */
using System;
using System.Linq;

namespace Dorroro.Gsdml.Extensions
{
    public static class OtherTypeExtensions
    {
        public static string GetValueItemHelpTextId(this ValueItemT valueItem)
        {
            if (valueItem.Help != null)
                return valueItem.Help.TextId;

            return string.Empty;
        }

        public static ValueAssignmentsTAssign[] GetAssignments(this ValueItemT valueItem)
        {
            if (valueItem.Assignments != null)
                return valueItem.Assignments;

            return new ValueAssignmentsTAssign[0];
        }

        public static string GetValueItemTarget(this RecordDataRefT recordData)
        {
            if (!string.IsNullOrEmpty(recordData.ValueItemTarget))
                return recordData.ValueItemTarget;

            return string.Empty;
        }

        public static string GetAllowedValues(this RecordDataRefT recordData)
        {
            if (!string.IsNullOrEmpty(recordData.AllowedValues))
                return recordData.AllowedValues;

            return string.Empty;
        }

        public static SubmoduleItemBaseTRecordDataList GetRecordDataList(this SubmoduleItemBaseT submodule)
        {
            if (submodule.RecordDataList != null)
                return submodule.RecordDataList;

            // The new empty list is returned but not stored on the submodule, so each call on a
            // submodule without a list gets a fresh instance.
            return new SubmoduleItemBaseTRecordDataList();
        }

        public static ParameterRecordDataT[] GetParameterRecordDataItem(
          this SubmoduleItemBaseTRecordDataList recordDataList)
        {
            if (recordDataList.ParameterRecordDataItem != null)
                return recordDataList.ParameterRecordDataItem;

            return new ParameterRecordDataT[0];
        }

        public static F_ParameterRecordDataT GetFParameterRecordDataItem(
          this SubmoduleItemBaseTRecordDataList recordDataList)
        {
            if (recordDataList.F_ParameterRecordDataItem != null)
                return recordDataList.F_ParameterRecordDataItem;

            return new F_ParameterRecordDataT();
        }


        public static UseableSubmodulesTSubmoduleItemRef[] GetUseableSubmodules(this ModuleItemT moduleItem)
        {
            if (moduleItem.UseableSubmodules != null)
                return moduleItem.UseableSubmodules;

            return new UseableSubmodulesTSubmoduleItemRef[0];
        }

        public static SubslotListTSubslotItem[] GetSubslotList(this ModuleItemT moduleItem)
        {
            if (moduleItem.SubslotList != null)
                return moduleItem.SubslotList;

            return new SubslotListTSubslotItem[0];
        }

        public static SubmoduleItemBaseTIOData GetIoData(this SubmoduleItemBaseT submodule)
        {
            // Unlike the other getters, this one also accepts a null submodule and gives an empty
            // IO data object for it.
            if (submodule != null && submodule.IOData != null)
                return submodule.IOData;

            return new SubmoduleItemBaseTIOData();
        }

        public static IODataT GetInputIoData(this SubmoduleItemBaseTIOData ioData)
        {
            if (ioData.Input != null)
                return ioData.Input;

            return new IODataT();
        }

        public static IODataT GetOutputIoData(this SubmoduleItemBaseTIOData ioData)
        {
            if (ioData.Output != null)
                return ioData.Output;

            return new IODataT();
        }
        
        public static IODataTDataItem[] GetDataItems(this IODataT ioData)
        {
            if (ioData.DataItem != null)
                return ioData.DataItem;

            return new IODataTDataItem[0];
        }

        public static IODataTDataItemBitDataItem[] GetBitDataItems(this IODataTDataItem dataItem)
        {
            if (dataItem.BitDataItem != null)
                return dataItem.BitDataItem;

            return new IODataTDataItemBitDataItem[0];
        }
        
        public static MenuItemT[] GetMenuList(this ParameterRecordDataT parameterRecordData)
        {
            if (parameterRecordData.MenuList != null)
                return parameterRecordData.MenuList;

            return new MenuItemT[0];
        }

        /// <summary>
        /// Empty or null PhysicalSlots text yields the set {1} through the private parser.
        /// </summary>
        public static System.Collections.Generic.HashSet<int> GetPhysicalSlots(this DeviceAccessPointItemT accessPointItem)
        {
            return GetPhysicalSlots(accessPointItem.PhysicalSlots);
        }

        /// <summary>
        /// Returns 0 when the access point or its IOConfigData is null, so a caller cannot tell a
        /// missing configuration from a stored 0.
        /// </summary>
        public static ushort GetMaxApplicationInputLength(this DeviceAccessPointItemT accessPointItem)
        {
            ushort result = 0;

            if (accessPointItem?.IOConfigData != null)
                result = accessPointItem.IOConfigData.MaxApplicationInputLength;

            return result;
        }

        public static ushort GetMaxApplicationOutputLength(this DeviceAccessPointItemT accessPointItem)
        {
            ushort result = 0;

            if (accessPointItem?.IOConfigData != null)
                result = accessPointItem.IOConfigData.MaxApplicationOutputLength;

            return result;
        }

        /// <summary>
        /// Returns false when the access point or its IOConfigData is null.
        /// </summary>
        public static bool GetApplicationLengthIncludesIOxS(this DeviceAccessPointItemT accessPointItem)
        {
            var result = false;

            if (accessPointItem?.IOConfigData != null)
                result = accessPointItem.IOConfigData.ApplicationLengthIncludesIOxS;

            return result;
        }

        /// <summary>
        /// Merges two sources of subslot numbers: the FixedInSubslots of every virtual submodule
        /// and the module's own PhysicalSubslots text.
        /// </summary>
        public static System.Collections.Generic.HashSet<int> GetPhysicalSubSlots(this ModuleItemT moduleItemT)
        {
            var concreteValues = new System.Collections.Generic.HashSet<int>();

            string concreteValue = moduleItemT.PhysicalSubslots;

            // Each virtual submodule goes through the private GetPhysicalSlots, which returns {1}
            // for empty FixedInSubslots, so a virtual submodule without that text still adds
            // subslot 1.
            if (moduleItemT.VirtualSubmoduleList != null)
                foreach (var item in moduleItemT.VirtualSubmoduleList)
                {
                    var fixedInSubslots = GetPhysicalSlots(item.FixedInSubslots);

                    foreach (var slot in fixedInSubslots)
                        concreteValues.Add(slot);
                }

            // With no PhysicalSubslots text, the result is just the virtual submodule subslots, or
            // {1} when there are none.
            if (string.IsNullOrEmpty(concreteValue))
            {
                if (concreteValues.Count == 0)
                    concreteValues.Add(1);

                return concreteValues;
            }

            string[] values = new string[1];

            // Tokens are separated by single spaces, and text without a space is one token.
            if (concreteValue.Contains(" "))
                values = concreteValue.Split(' ');
            else
                values[0] = concreteValue;


            for (int i = 0; i < values.Length; i++)
            {
                var endSlot = 0;
                var beginSlot = 0;

                if (string.IsNullOrEmpty(concreteValue))
                    continue;

                // Splitting on both ',' and '.' turns a range like "1..3" into the pieces "1", "",
                // "3". The first piece is the start and the last piece is the end, and a single
                // number is both.
                string endSlotString = values[i].Split(',', '.').LastOrDefault();
                string beginSlotString = values[i].Split(',', '.').FirstOrDefault();
                
                // A piece that does not parse as an int leaves 0, because TryParse sets its out
                // value to 0 on failure.
                int.TryParse(endSlotString, out endSlot);
                int.TryParse(beginSlotString, out beginSlot);
                // The end is made exclusive to get a count. For "1..3" the end becomes 4 and the
                // count 3, so Range(1, 3) adds 1, 2 and 3. If the end is below the start, the
                // count is negative and Enumerable.Range throws ArgumentOutOfRangeException.
                ++endSlot;
                var count = endSlot - beginSlot;
                concreteValues.UnionWith(Enumerable.Range(beginSlot, count));
            }

            return concreteValues;
        }

        /// <summary>
        /// Finds the first usable-module reference whose ModuleItemTarget equals moduleName and
        /// parses its AllowedInSlots. Returns an empty set when no reference matches or the text is
        /// empty.
        /// </summary>
        public static System.Collections.Generic.HashSet<int> GetAllowedSlots(this DeviceAccessPointItemT accessPointItem, string moduleName)
        {
            var allowedSlots = new System.Collections.Generic.HashSet<int>();

            var useableModulesTModuleItemRef =
                accessPointItem.UseableModules.FirstOrDefault(x => x.ModuleItemTarget == moduleName);

            if (useableModulesTModuleItemRef != null)
                allowedSlots = GetAllowedSlots(useableModulesTModuleItemRef.AllowedInSlots);

            return allowedSlots;
        }

        /// <summary>
        /// Same lookup as GetAllowedSlots, but parses FixedInSlots with the same strict parser, so
        /// empty text gives an empty set.
        /// </summary>
        public static System.Collections.Generic.HashSet<int> GetFixedInSlots(this DeviceAccessPointItemT accessPointItem, string moduleName)
        {
            var allowedSlots = new System.Collections.Generic.HashSet<int>();

            var useableModulesTModuleItemRef =
                accessPointItem.UseableModules.FirstOrDefault(x => x.ModuleItemTarget == moduleName);

            if (useableModulesTModuleItemRef != null)
                allowedSlots = GetAllowedSlots(useableModulesTModuleItemRef.FixedInSlots);

            return allowedSlots;
        }
        
        /// <summary>
        /// A null reference or empty AllowedInSubslots text gives an empty set.
        /// </summary>
        public static System.Collections.Generic.HashSet<int> GetAllowedSubSlots(this UseableSubmodulesTSubmoduleItemRef useableSubmodulesTSubmoduleItemRef)
        {
            var allowedSlots = new System.Collections.Generic.HashSet<int>();

            if (useableSubmodulesTSubmoduleItemRef != null)
                allowedSlots = GetAllowedSlots(useableSubmodulesTSubmoduleItemRef.AllowedInSubslots);

            return allowedSlots;
        }

        public static System.Collections.Generic.HashSet<int> GetFixedInSubSlots(this UseableSubmodulesTSubmoduleItemRef useableSubmodulesTSubmoduleItemRef)
        {
            var allowedSlots = new System.Collections.Generic.HashSet<int>();

            if (useableSubmodulesTSubmoduleItemRef != null)
                allowedSlots = GetAllowedSlots(useableSubmodulesTSubmoduleItemRef.FixedInSubslots);

            return allowedSlots;
        }

        /// <summary>
        /// Shared parser for physical slot text. It uses the same token rules as the range loop in
        /// GetPhysicalSubSlots, so "0..2 5" gives {0, 1, 2, 5}.
        /// </summary>
        private static System.Collections.Generic.HashSet<int> GetPhysicalSlots(string value)
        {
            // Empty text means the single default slot 1.
            if (string.IsNullOrEmpty(value))
                return new System.Collections.Generic.HashSet<int> { 1 };

            string[] values = new string[1];
            var concreteValues = new System.Collections.Generic.HashSet<int>();

            if (value.Contains(" "))
                values = value.Split(' ');
            else
                values[0] = value;


            for (int i = 0; i < values.Length; i++)
            {
                var endSlot = 0;
                var beginSlot = 0;

                if (string.IsNullOrEmpty(value))
                    continue;

                string endSlotString = values[i].Split(',', '.').LastOrDefault();
                string beginSlotString = values[i].Split(',', '.').FirstOrDefault();

                int.TryParse(endSlotString, out endSlot);
                int.TryParse(beginSlotString, out beginSlot);
                ++endSlot;
                var count = endSlot - beginSlot;
                concreteValues.UnionWith(Enumerable.Range(beginSlot, count));
            }

            return concreteValues;
        }

        /// <summary>
        /// Stricter parser for allowed and fixed slot text. Tokens are split on spaces and then on
        /// "..", and each number is read with int.Parse, which throws FormatException on anything
        /// not numeric.
        /// </summary>
        private static System.Collections.Generic.HashSet<int> GetAllowedSlots(string value)
        {
            var concreteValues = new System.Collections.Generic.HashSet<int>();

            if (string.IsNullOrEmpty(value))
                return concreteValues;

            // RemoveEmptyEntries drops the empty tokens that repeated spaces would otherwise
            // produce.
            foreach (var part in value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var numbers = part
                   .Split(new[] { ".." }, StringSplitOptions.RemoveEmptyEntries)
                   .Select(int.Parse)
                   .ToArray();

                // A first number of zero or less skips the token. A token like ".." splits into
                // nothing and FirstOrDefault gives 0 for it, so it is skipped too.
                var first = numbers.FirstOrDefault();
                if (first <= 0)
                    continue;

                // Only tokens with one or two numbers count, so a token such as "1..2..3" with
                // three numbers adds nothing.
                if (numbers.Length == 2)
                {
                    var last = numbers.LastOrDefault();
                    // For "3..5" the range is 5 - 3 + 1 = 3, adding 3, 4 and 5. For "5..3" it is
                    // -1 and the token is skipped.
                    var range = last - first + 1;
                    if (range > 0)
                        concreteValues.UnionWith(System.Linq.Enumerable.Range(first, range));
                }
                else if (numbers.Length == 1)
                {
                    concreteValues.UnionWith(System.Linq.Enumerable.Range(first, 1));
                }
            }

            return concreteValues;
        }
    }
}
