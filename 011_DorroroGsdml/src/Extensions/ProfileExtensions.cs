/*
 * Reads sections of a parsed ISO15745Profile: device access points, modules, submodules, texts,
 * graphics, diagnostics, categories and values. Most list getters return a new empty array when
 * the section is null, while DeviceIdentity, DeviceFunction and the language text lists are
 * returned as stored. Lookups by ident number compare each item's ModuleIdentNumber after
 * ParseModuleIdentNumber. GetDeviceAccessPointEntry narrows access points step by step and falls
 * back to looser matches when a stricter one finds nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorroro.Gsdml.Extensions;
using Velteza.Common.Extensions;

namespace Dorroro.Gsdml.Extensions
{
    public static class ProfileExtensions
    {
        /// <summary>
        /// The ident-number, order-number and entry lookups build on this method, so a missing list
        /// gives them no matches rather than a null.
        /// </summary>
        public static DeviceAccessPointItemT[] GetDeviceAccessPointItemT(this ISO15745Profile profile)
        {
            var result = profile.ProfileBody.ApplicationProcess.DeviceAccessPointList;
            if (result != null)
                return result;

            return new DeviceAccessPointItemT[0];
        }

        public static DeviceAccessPointItemT[] GetDeviceAccessPointItemT(this ISO15745Profile profile, uint moduleIdentNumber)
        {
            // Several access points can share one module ident number, so all matches are
            // returned.
            return profile.GetDeviceAccessPointItemT().Where(p => p.ModuleIdentNumber.ParseModuleIdentNumber() == moduleIdentNumber).ToArray();
        }

        public static DeviceIdentityT GetDeviceIdentityT(this ISO15745Profile profile)
        {
            return profile.ProfileBody.DeviceIdentity;
        }

        public static DeviceFunctionT GetDeviceFunctionT(this ISO15745Profile profile)
        {
            return profile.ProfileBody.DeviceFunction;
        }

        public static ModuleItemT[] GetModuleItemT(this ISO15745Profile profile)
        {
            var result = profile.ProfileBody.ApplicationProcess.ModuleList;
            if (result != null)
                return result;

            return new ModuleItemT[0];
        }

        public static ModuleItemT[] GetModuleItemT(this ISO15745Profile profile, uint moduleIdentNumber)
        {
            return profile.GetModuleItemT().Where(p => p.ModuleIdentNumber.ParseModuleIdentNumber() == moduleIdentNumber).ToArray();
        }

        /// <summary>
        /// SubmoduleList can hold items of other types. Only SubmoduleItemT instances are kept, in
        /// list order.
        /// </summary>
        public static SubmoduleItemT[] GetSubmodulesT(this ISO15745Profile profile)
        {
            var result = new List<SubmoduleItemT>();

            var items = profile.ProfileBody.ApplicationProcess.SubmoduleList;
            if (items == null)
                return result.ToArray();

            foreach (var item in items)
                if (item is SubmoduleItemT)
                    result.Add(item as SubmoduleItemT);

            return result.ToArray();
        }

        public static ExternalTextT[] GetPrimaryLanguageT(this ISO15745Profile profile)
        {
            return profile.ProfileBody.ApplicationProcess.ExternalTextList.PrimaryLanguage;
        }

        public static LanguageT[] GetLanguagesT(this ISO15745Profile profile)
        {
            return profile.ProfileBody.ApplicationProcess.ExternalTextList.Language;
        }

        /// <summary>
        /// Finds a language by code without regard to case, so "DE" matches "de". When no language
        /// matches, the primary language texts are returned.
        /// </summary>
        public static ExternalTextT[] GetLanguageT(this ISO15745Profile profile, string languageCode)
        {
            var result = profile.GetPrimaryLanguageT();
            var item = profile.ProfileBody?.ApplicationProcess?.ExternalTextList?.Language?.FirstOrDefault(p => p.lang.Equals(languageCode, StringComparison.InvariantCultureIgnoreCase));
            if (item != null)
                return item.Text;

            return result;
        }

        public static GraphicItemT[] GetGraphicListT(this ISO15745Profile profile)
        {
            if (profile.ProfileBody.ApplicationProcess.GraphicsList != null)
                return profile.ProfileBody.ApplicationProcess.GraphicsList;

            return new GraphicItemT[0];
        }

        public static ModuleInfoT[] GetModuleInfoT(this ISO15745Profile profile)
        {
            if (profile.ProfileBody.ApplicationProcess.DeviceAccessPointList == null)
                return new ModuleInfoT[0];

            // Returns one entry per access point, in list order, and a null ModuleInfo stays in
            // the array as null.
            return profile.ProfileBody.ApplicationProcess.DeviceAccessPointList.Select(p => p.ModuleInfo).ToArray();
        }

        public static TokenParameterT[] GetOrderNumbersT(this ISO15745Profile profile)
        {
            // Access points without an order number are left out, so the result can be shorter
            // than the access point list.
            return profile.GetModuleInfoT().Where(p => p.OrderNumber != null).Select(p => p.OrderNumber).ToArray();
        }

        /// <summary>
        /// Keeps only the UnitDiagTypeItemT instances from the unit diagnostic list.
        /// </summary>
        public static UnitDiagTypeItemT[] GetUnitDiagTypeItemT(this ISO15745Profile profile)
        {
            var result = new List<UnitDiagTypeItemT>();
            if (profile.ProfileBody.ApplicationProcess.UnitDiagTypeList != null)
            {
                foreach (var item in profile.ProfileBody.ApplicationProcess.UnitDiagTypeList)
                    if (item is Dorroro.Gsdml.UnitDiagTypeItemT)
                        result.Add((item as Dorroro.Gsdml.UnitDiagTypeItemT));
            }

            return result.ToArray();
        }

        /// <summary>
        /// ChannelDiagList holds entries of several types. This method and the two below each keep
        /// only entries of one type, in list order.
        /// </summary>
        public static ChannelDiagItemT[] GetChannelDiagItems(this ISO15745Profile profile)
        {
            var results = new List<ChannelDiagItemT>();
            if (profile.ProfileBody.ApplicationProcess.ChannelDiagList == null)
                return results.ToArray();

            foreach (object item in profile.ProfileBody.ApplicationProcess.ChannelDiagList)
            {
                if (item is ChannelDiagItemT)
                {
                    results.Add(item as ChannelDiagItemT);
                }
            }

            return results.ToArray();
        }
        public static ProfileChannelDiagItemT[] GetProfileChannelDiagItems(this ISO15745Profile profile)
        {
            var results = new List<ProfileChannelDiagItemT>();
            if (profile.ProfileBody.ApplicationProcess.ChannelDiagList == null)
                return results.ToArray();

            foreach (object item in profile.ProfileBody.ApplicationProcess.ChannelDiagList)
            {
                if (item is ProfileChannelDiagItemT)
                {
                    results.Add(item as ProfileChannelDiagItemT);
                }
            }

            return results.ToArray();
        }
        public static SystemDefinedChannelDiagItemT[] GetSystemDefinedChannelDiagItems(this ISO15745Profile profile)
        {
            var results = new List<SystemDefinedChannelDiagItemT>();
            if (profile.ProfileBody.ApplicationProcess.ChannelDiagList == null)
                return results.ToArray();

            foreach (object item in profile.ProfileBody.ApplicationProcess.ChannelDiagList)
            {
                if (item is SystemDefinedChannelDiagItemT)
                {
                    results.Add(item as SystemDefinedChannelDiagItemT);
                }
            }

            return results.ToArray();
        }
        
        /// <summary>
        /// Tries three filters from strict to loose and returns the first access point of the first
        /// filter that finds one. The filters are module ident, submodule ident and order number;
        /// then module and submodule ident; then module ident alone. Returns null when no access
        /// point has the module ident.
        /// </summary>
        public static DeviceAccessPointItemT GetDeviceAccessPointEntry(this ISO15745Profile profile, uint moduleIdentNumber, uint submoduleIdentNumber, string orderNumber)
        {
            var deviceAccessPoints = profile.GetDeviceAccessPointItemT();
            // A submodule ident matches when any virtual submodule of the access point has it.
            var result = deviceAccessPoints.FirstOrDefault(p => p.ModuleIdentNumber.ParseModuleIdentNumber() == moduleIdentNumber
            && p.VirtualSubmoduleList.Any(s => s.SubmoduleIdentNumber.ParseModuleIdentNumber() == submoduleIdentNumber)
            && p.ModuleInfo.GetOrderNumber().FilterOrderNumbers(orderNumber));

            if (result == null)
                result = deviceAccessPoints.FirstOrDefault(p => p.ModuleIdentNumber.ParseModuleIdentNumber() == moduleIdentNumber
                && p.VirtualSubmoduleList.Any(s => s.SubmoduleIdentNumber.ParseModuleIdentNumber() == submoduleIdentNumber));

            if (result == null)
                result = deviceAccessPoints.FirstOrDefault(p => p.ModuleIdentNumber.ParseModuleIdentNumber() == moduleIdentNumber);

            return result;
        }

        /// <summary>
        /// Returns every access point whose order number passes FilterOrderNumbers, as a list that
        /// may be empty.
        /// </summary>
        public static IList<DeviceAccessPointItemT> GetDeviceAccessPointEntries(this ISO15745Profile profile, string orderNumber)
        {
            var deviceAccessPoints = profile.GetDeviceAccessPointItemT();
            
            return deviceAccessPoints.Where(p => p.ModuleInfo.GetOrderNumber().FilterOrderNumbers(orderNumber)).ToList();
        }

        /// <summary>
        /// Returns an empty array when the profile has no category list.
        /// </summary>
        public static CategoryItemT[] GetCategoryItemT(this ISO15745Profile profile)
        {
            var result = profile.ProfileBody.ApplicationProcess.CategoryList;
            if (result != null)
                return result;

            return new CategoryItemT[0];
        }
        /// <summary>
        /// Returns an empty array when the profile has no value list.
        /// </summary>
        public static ValueItemT[] GetValueItemT(this ISO15745Profile profile)
        {
            var result = profile.ProfileBody.ApplicationProcess.ValueList;
            if (result != null)
                return result;

            return new ValueItemT[0];
        }
    }
}
