using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Velteza.Common.Base;
using Velteza.Gsdml.Domain.Interfaces;
using Velteza.Gsdml.Domain.Model;
using Velteza.Gsdml.Parsing.Domain;
using Velteza.Gsdml.Profiles.Utils;

namespace Velteza.Gsdml.Parsing.Managers
{
    /// <summary>
    /// Holds the loaded GSDML files and looks up devices, modules, IO data, parameter records and diagnosis
    /// texts in them. Where a device has several files, the default file is used, else the newest.
    /// </summary>
    public class GsdmlManagerBase
    {
        /// <summary>
        /// Guards the profiles list only; the profiles handed out are read outside the lock.
        /// </summary>
        private readonly object sync = new object();
        private readonly List<GsdmlProfile> profiles = new List<GsdmlProfile>();
        private GsdmlManagerUtilities utilities;
        private GsdmlProfileReader reader;
        /// <summary>
        /// Starts as the UI culture of the thread that creates the manager.
        /// </summary>
        private CultureInfo culture = CultureInfo.CurrentUICulture;

        /// <summary>
        /// Takes the utilities and loads the GSD directory (created when missing) in the background;
        /// NotifyFilesLoaded is called when that is done.
        /// </summary>
        public Task Init(GsdmlManagerUtilities utilities)
        {
            this.utilities = utilities;
            // The reader is set before the background task starts, so AddFile stops reporting "not
            // initialised" as soon as Init returns.
            reader = new GsdmlProfileReader(utilities.GsdmlDomainFactory.Create());
            // NotifyFilesLoaded runs only when the whole load finishes; an exception faults the
            // returned task and skips it. Files that fail to read become error entries and do not
            // stop the load.
            return Task.Factory.StartNew(() =>
            {
                Directory.CreateDirectory(utilities.GsdDirectory);
                AddDirectory(utilities.GsdDirectory);
                utilities.NotifyFilesLoaded();
            });
        }

        /// <summary>
        /// Reads every loaded file again in the language of <paramref name="culture"/>.
        /// </summary>
        public void SetLangugage(CultureInfo culture)
        {
            this.culture = culture;
            List<GsdmlProfile> loaded;
            lock (sync)
            {
                // A snapshot is taken because AddFile replaces entries in the list, which would
                // break an enumeration of it.
                loaded = profiles.ToList();
            }
            foreach (var profile in loaded)
            {
                // A reload that fails leaves the old profile in place, so the lookup below then
                // finds that one.
                AddFile(profile.FilePath);
                // The device is looked up again because AddFile put a new profile object in place
                // of the one in the snapshot.
                var device = GetProfiles(profile.Device.VendorId, profile.Device.DeviceId, false).FirstOrDefault(p => p.FilePath == profile.FilePath);
                device?.Device.UpdateData();
            }
        }

        public IGsdmlFileResult AddDirectory(string path)
        {
            var result = new GsdmlFileResult();
            if (!Directory.Exists(path))
            {
                result.Errors.Add("Directory not found: " + path);
                return result;
            }

            // Subfolders are searched too. Errors of each file are gathered, and the remaining
            // files still load.
            foreach (var file in Directory.GetFiles(path, "*.xml", SearchOption.AllDirectories))
            {
                var fileResult = AddFile(file);
                foreach (var profile in fileResult.Profiles)
                {
                    result.Profiles.Add(profile);
                }
                foreach (var error in fileResult.Errors)
                {
                    result.Errors.Add(error);
                }
            }
            return result;
        }

        /// <summary>
        /// Loads one file (again, if it was loaded already). A validation that fails keeps the file out.
        /// </summary>
        public IGsdmlFileResult AddFile(string file, Func<IGsdmlProfile, Result> fileValidationAction = null)
        {
            var result = new GsdmlFileResult();
            if (reader == null)
            {
                result.Errors.Add("The GSDML manager is not initialised.");
                return result;
            }

            // The add-on check comes before reading, so such files are never parsed.
            if (utilities.IsAddon(file))
            {
                // Encrypted add-on files are not decoded here.
                result.Errors.Add("Encrypted add-on file is not readable: " + file);
                return result;
            }

            GsdmlProfile profile;
            try
            {
                // Read errors become an error entry for this file instead of ending a directory
                // load.
                profile = reader.Read(file, culture);
            }
            catch (Exception ex)
            {
                result.Errors.Add(file + ": " + ex.Message);
                return result;
            }

            // The list is touched only after validation, so a failing reload keeps the earlier
            // version loaded.
            var validation = fileValidationAction != null ? fileValidationAction(profile) : Result.Ok();
            if (validation.IsFailure)
            {
                result.Errors.Add(file + ": " + validation.ErrorMessage);
                return result;
            }

            lock (sync)
            {
                // Paths are compared ignoring case, and a reload keeps the default flag of the
                // replaced entry.
                var old = profiles.FirstOrDefault(p => string.Equals(p.FilePath, file, StringComparison.OrdinalIgnoreCase));
                if (old != null)
                {
                    profile.IsDefault = old.IsDefault;
                    profiles.Remove(old);
                }
                profiles.Add(profile);
            }
            result.Profiles.Add(profile);
            // Called outside the lock, after the new profile is already visible to lookups.
            utilities.NotifyFileChanged(profile);
            return result;
        }

        /// <summary>
        /// Makes the loaded file the one used for its device.
        /// </summary>
        public void SetDefaultProfile(string filePath)
        {
            lock (sync)
            {
                var chosen = profiles.FirstOrDefault(p => string.Equals(p.FilePath, filePath, StringComparison.OrdinalIgnoreCase));
                if (chosen == null)
                {
                    return;
                }
                // Exactly one file of the device ends up default; an unknown path changes nothing.
                foreach (var profile in profiles.Where(p => p.Device.VendorId == chosen.Device.VendorId && p.Device.DeviceId == chosen.Device.DeviceId))
                {
                    profile.IsDefault = profile == chosen;
                }
            }
        }

        public Result<IList<IGsdmlDevice>> GetDevices()
        {
            lock (sync)
            {
                // One device per vendor and device id pair, taken from the file Choose picks.
                IList<IGsdmlDevice> devices = profiles.GroupBy(p => new { p.Device.VendorId, p.Device.DeviceId })
                    .Select(p => Choose(p).Device).ToList();
                return Result.Ok(devices);
            }
        }

        public Result<IGsdmlDevice> GetDevice(ushort vendorId, ushort deviceId)
        {
            var profile = GetProfiles(vendorId, deviceId, true).FirstOrDefault();
            return profile != null ? Result.Ok(profile.Device) : Result.Fail<IGsdmlDevice>(NoDevice(vendorId, deviceId));
        }

        /// <summary>
        /// The device that has a head module or module with this order number.
        /// </summary>
        public Result<IGsdmlDevice> GetDevice(string orderNumber)
        {
            lock (sync)
            {
                // Searches every device. DAPs and modules both match, with the default file first,
                // then the newest.
                var profile = profiles.OrderByDescending(p => p.IsDefault).ThenByDescending(p => p.FileDate)
                    .FirstOrDefault(p => p.Modules.Any(m => SameOrderNumber(m.OrderNumber, orderNumber)));
                return profile != null ? Result.Ok(profile.Device) : Result.Fail<IGsdmlDevice>("No device with order number " + orderNumber);
            }
        }

        /// <summary>
        /// Head modules and modules with this order number, from every file.
        /// </summary>
        public Result<IList<IGsdmlModule>> GetAllModules(string orderNumber)
        {
            lock (sync)
            {
                // No file preference here: matches come from every loaded file, older ones
                // included.
                IList<IGsdmlModule> modules = profiles.SelectMany(p => p.Modules).Where(m => SameOrderNumber(m.OrderNumber, orderNumber)).ToList();
                return Result.Ok(modules);
            }
        }

        /// <summary>
        /// Modules of the device with this order number; <paramref name="singleProfile"/> limits the search
        /// to the device's default (or newest) file.
        /// </summary>
        public Result<IList<IGsdmlModule>> GetModules(ushort vendorId, ushort deviceId, string orderNumber, bool singleProfile)
        {
            return FindModules(vendorId, deviceId, singleProfile, (profile, m) => SameOrderNumber(m.OrderNumber, orderNumber));
        }

        public Result<IList<IGsdmlModule>> GetModules(ushort vendorId, ushort deviceId, uint moduleIdentNumber, bool singleProfile)
        {
            return FindModules(vendorId, deviceId, singleProfile, (profile, m) => m.ModuleIdentNumber == moduleIdentNumber);
        }

        /// <summary>
        /// The modules that the head module with this ident number takes.
        /// </summary>
        public Result<IList<IGsdmlModule>> GetUseableModulesFromDap(ushort vendorId, ushort deviceId, uint dapModuleIdentNumber, bool singleProfile)
        {
            return FindUseableModules(vendorId, deviceId, singleProfile, dap => dap.ModuleIdentNumber == dapModuleIdentNumber);
        }

        /// <summary>
        /// The modules that the head module with this order number takes; <paramref name="filterMfModules"/>
        /// keeps only orderable modules (with an order number).
        /// </summary>
        public Result<IList<IGsdmlModule>> GetMultifieldbusModules(ushort vendorId, ushort deviceId, string dapOrderNumber, bool filterMfModules)
        {
            // Always limited to the device's chosen file.
            var result = FindUseableModules(vendorId, deviceId, true, dap => SameOrderNumber(dap.OrderNumber, dapOrderNumber));
            if (result.IsSuccess && filterMfModules)
            {
                IList<IGsdmlModule> filtered = result.Value.Where(p => !string.IsNullOrEmpty(p.OrderNumber)).ToList();
                return Result.Ok(filtered);
            }
            return result;
        }

        /// <summary>
        /// The module with this ident number; among several, the one with the order number, then the one
        /// with the submodule or virtual item, then one that the head module with the DAP order number takes.
        /// </summary>
        public Result<IGsdmlModule> GetModule(ushort vendorId, ushort deviceId, uint moduleIdentNumber, uint submoduleIdentNumber, string orderNumber, string virtualModuleItemId, string dapOrderNumber, bool singleProfile)
        {
            var profile = GetProfiles(vendorId, deviceId, singleProfile).FirstOrDefault();
            if (profile == null)
            {
                return Result.Fail<IGsdmlModule>(NoDevice(vendorId, deviceId));
            }

            // The first DAP with the given order number. With none, the last criterion is false
            // for every module.
            var dap = profile.UseableModuleIds.Keys.FirstOrDefault(p => SameOrderNumber(p.OrderNumber, dapOrderNumber));
            // Ordering a bool descending puts true first. The criteria run in this order: order
            // number, virtual item id, submodule ident number, use under the DAP. Ties keep the
            // order of profile.Modules.
            var module = profile.Modules.Where(p => p.ModuleIdentNumber == moduleIdentNumber)
                .OrderByDescending(p => !string.IsNullOrEmpty(orderNumber) && SameOrderNumber(p.OrderNumber, orderNumber))
                .ThenByDescending(p => !string.IsNullOrEmpty(virtualModuleItemId) && p.VirtualSubmoduleItems.Any(v => v.Items.Any(i => i.Id == virtualModuleItemId)))
                .ThenByDescending(p => p.Submodules.Any(s => s.SubmoduleIdentNumber == submoduleIdentNumber))
                .ThenByDescending(p => dap != null && profile.UseableModuleIds[dap].Contains(p.Id))
                .FirstOrDefault();
            return module != null ? Result.Ok(module) : Result.Fail<IGsdmlModule>("No module 0x" + moduleIdentNumber.ToString("X8"));
        }

        public Result<IGsdmlModuleConfigurationRecords> GetModuleParameters(ushort vendorId, ushort deviceId, uint moduleIdentNumber, uint submoduleIdentNumber, string orderNumber, string virtualSubmoduleItemId)
        {
            // A null or empty item id falls back to the submodule ident number.
            return GetModuleParameters(vendorId, deviceId, moduleIdentNumber, submoduleIdentNumber, orderNumber, new List<string> { virtualSubmoduleItemId });
        }

        /// <summary>
        /// The parameter records of the submodules with these item ids (an empty id: the submodule with the
        /// ident number) of the module.
        /// </summary>
        public Result<IGsdmlModuleConfigurationRecords> GetModuleParameters(ushort vendorId, ushort deviceId, uint moduleIdentNumber, uint submoduleIdentNumber, string orderNumber, List<string> virtualSubmoduleItemIds)
        {
            GsdmlProfile profile;
            IGsdmlModule module;
            var submodules = FindSubmoduleElements(vendorId, deviceId, moduleIdentNumber, submoduleIdentNumber, orderNumber, virtualSubmoduleItemIds, out profile, out module);
            if (!submodules.Any())
            {
                return Result.Fail<IGsdmlModuleConfigurationRecords>("No submodule 0x" + submoduleIdentNumber.ToString("X8"));
            }
            return Result.Ok(reader.ReadRecords(profile, module, submodules));
        }

        public Result<IGsdmlIoData> GetIoData(ushort vendorId, ushort deviceId, uint moduleIdentNumber, uint submoduleIdentNumber, string orderNumber, string virtualSubmoduleItemId)
        {
            return GetIoData(vendorId, deviceId, moduleIdentNumber, submoduleIdentNumber, orderNumber, new List<string> { virtualSubmoduleItemId });
        }

        public Result<IGsdmlIoData> GetIoData(ushort vendorId, ushort deviceId, uint moduleIdentNumber, uint submoduleIdentNumber, string orderNumber, List<string> virtualSubmoduleItemIds)
        {
            GsdmlProfile profile;
            IGsdmlModule module;
            var submodules = FindSubmoduleElements(vendorId, deviceId, moduleIdentNumber, submoduleIdentNumber, orderNumber, virtualSubmoduleItemIds, out profile, out module);
            if (!submodules.Any())
            {
                return Result.Fail<IGsdmlIoData>("No submodule 0x" + submoduleIdentNumber.ToString("X8"));
            }
            return Result.Ok(reader.ReadIoData(profile, submodules));
        }

        public Result<IGsdmlChannelError> GetChannelError(ushort vendorId, ushort deviceId, ushort errorType, uint api)
        {
            return FromProfile(vendorId, deviceId, p => reader.ReadChannelError(p, errorType, null, api), "No channel error type " + errorType);
        }

        public Result<IGsdmlChannelError> GetExtChannelError(ushort vendorId, ushort deviceId, ushort errorType, ushort extErrorType, uint api)
        {
            return FromProfile(vendorId, deviceId, p => reader.ReadChannelError(p, errorType, extErrorType, api), "No extended channel error type " + extErrorType);
        }

        public Result<IGsdmlManufacturerSpecificDiagnosis> GetManufacturerSpecificDiagnosis(ushort vendorId, ushort deviceId, ushort structureIdentifier)
        {
            return FromProfile(vendorId, deviceId, p => reader.ReadManufacturerSpecificDiagnosis(p, structureIdentifier), "No unit diagnosis " + structureIdentifier);
        }

        private Result<T> FromProfile<T>(ushort vendorId, ushort deviceId, Func<GsdmlProfile, T> read, string notFound) where T : class
        {
            var profile = GetProfiles(vendorId, deviceId, true).FirstOrDefault();
            if (profile == null)
            {
                return Result.Fail<T>(NoDevice(vendorId, deviceId));
            }
            var value = read(profile);
            return value != null ? Result.Ok(value) : Result.Fail<T>(notFound);
        }

        private List<XElement> FindSubmoduleElements(ushort vendorId, ushort deviceId, uint moduleIdentNumber, uint submoduleIdentNumber, string orderNumber, List<string> itemIds, out GsdmlProfile profile, out IGsdmlModule module)
        {
            module = null;
            profile = GetProfiles(vendorId, deviceId, true).FirstOrDefault();
            if (profile == null)
            {
                return new List<XElement>();
            }

            // Only the order number ranks modules of equal ident number here; ties keep the order
            // of profile.Modules.
            module = profile.Modules.Where(p => p.ModuleIdentNumber == moduleIdentNumber)
                .OrderByDescending(p => SameOrderNumber(p.OrderNumber, orderNumber)).FirstOrDefault();
            if (module == null)
            {
                return new List<XElement>();
            }

            // The module came from this profile, and ReadModule stores every module in both
            // Modules and ModuleElements.
            var element = profile.ModuleElements[module];
            var submoduleList = profile.Root.Child("SubmoduleList").Children("SubmoduleItem").ToList();
            // Virtual submodules come first, then useable ones resolved through SubmoduleList.
            // References without a match are dropped.
            var candidates = element.Child("VirtualSubmoduleList").Children("VirtualSubmoduleItem")
                .Concat(element.Child("UseableSubmodules").Children("SubmoduleItemRef").Select(r => submoduleList.FirstOrDefault(s => s.Attr("ID") == r.Attr("SubmoduleItemTarget"))).Where(s => s != null))
                .ToList();

            var ids = (itemIds ?? new List<string>()).Where(p => !string.IsNullOrEmpty(p)).ToList();
            if (ids.Any())
            {
                // Candidates are returned in list order, not the order of the ids. An ID found in
                // both lists comes twice.
                return candidates.Where(p => ids.Contains(p.Attr("ID"))).ToList();
            }
            // Without ids, only the first candidate with the ident number is returned.
            return candidates.Where(p => ProfileValueUtils.ParseNumber(p.Attr("SubmoduleIdentNumber")) == submoduleIdentNumber).Take(1).ToList();
        }

        private Result<IList<IGsdmlModule>> FindModules(ushort vendorId, ushort deviceId, bool singleProfile, Func<GsdmlProfile, IGsdmlModule, bool> match)
        {
            var found = GetProfiles(vendorId, deviceId, singleProfile);
            // Fails only for an unknown device; no matching module gives success with an empty
            // list.
            if (!found.Any())
            {
                return Result.Fail<IList<IGsdmlModule>>(NoDevice(vendorId, deviceId));
            }
            IList<IGsdmlModule> modules = found.SelectMany(p => p.Modules.Where(m => match(p, m))).ToList();
            return Result.Ok(modules);
        }

        private Result<IList<IGsdmlModule>> FindUseableModules(ushort vendorId, ushort deviceId, bool singleProfile, Func<IGsdmlModule, bool> isDap)
        {
            // A module counts when any matching DAP lists its Id. A DAP itself counts only if it
            // is listed.
            return FindModules(vendorId, deviceId, singleProfile, (profile, m) =>
                profile.UseableModuleIds.Where(d => isDap(d.Key)).Any(d => d.Value.Contains(m.Id)));
        }

        private List<GsdmlProfile> GetProfiles(ushort vendorId, ushort deviceId, bool singleProfile)
        {
            lock (sync)
            {
                // A copy, so callers enumerate outside the lock.
                var found = profiles.Where(p => p.Device.VendorId == vendorId && p.Device.DeviceId == deviceId).ToList();
                if (singleProfile && found.Any())
                {
                    return new List<GsdmlProfile> { Choose(found) };
                }
                return found;
            }
        }

        private static GsdmlProfile Choose(IEnumerable<GsdmlProfile> profilesOfDevice)
        {
            // Default file first, then the latest FileDate. First throws on an empty sequence;
            // callers pass non-empty groups.
            return profilesOfDevice.OrderByDescending(p => p.IsDefault).ThenByDescending(p => p.FileDate).First();
        }

        private static bool SameOrderNumber(string left, string right)
        {
            // Spaces and case are ignored, so "AB 12-3" equals "ab12-3". A null or empty value
            // never matches, not even another empty one.
            return !string.IsNullOrEmpty(left) && !string.IsNullOrEmpty(right)
                && string.Equals(left.Replace(" ", string.Empty), right.Replace(" ", string.Empty), StringComparison.OrdinalIgnoreCase);
        }

        private static string NoDevice(ushort vendorId, ushort deviceId)
        {
            // Vendor 42 and device 1 give "0x002A" and "0x0001".
            return string.Format("No GSDML file for vendor 0x{0:X4}, device 0x{1:X4}", vendorId, deviceId);
        }
    }
}
