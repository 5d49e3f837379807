/*
 * Wraps a GsdmlManagerBase that parses the GSD folder beside the executable and answers lookups of
 * devices, modules, parameter records, I/O data and diagnosis entries by vendor and device id,
 * order number or module and submodule ident numbers. The constructor starts a background task
 * that builds an image parser for the same folder. It then builds the base's utilities with
 * callbacks for changed files and finished loading, and initialises the base only if that build
 * succeeds. The base reports each changed profile through OnFileListChanged and completion through
 * NotifyLoaded, which sets Ready and raises OnLoaded. Lookups unwrap the base's Result and turn
 * failure into null, an empty list, an empty object or a placeholder module, and language changes
 * are forwarded to the base.
 */
using Dorroro.Common.Interfaces;
using Dorroro.Common.Logging;
using Velteza.Common;
using Velteza.Common.Base;
using Velteza.Common.Extensions;
using Velteza.Common.Interfaces;
using Velteza.Gsdml.Domain;
using Velteza.Gsdml.Domain.Factories;
using Velteza.Gsdml.Domain.Interfaces;
using Velteza.Gsdml.Parsing.Builders;
using Velteza.Gsdml.Parsing.Domain;
using Velteza.Gsdml.Parsing.Managers;
using Velteza.Scanner.Domain.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Dorroro.Core.Gsdml
{
    /// <summary>
    /// This class is responsible for managing GSD Files
    /// It will parse & load the files of the GSD directory beside the executable.
    /// 
    /// <para>Files can be imported manually via <see cref="AddFile"/> or <see cref="AddDirectory(string)"/>.
    /// The other part is based on delivering information for profinet device lists.</para>
    /// <para></para>
    /// <para>The core methods use a vendor id/device id combination, an order number or module ident numbers
    /// to find devices, modules, parameters, I/O data and diagnosis information within the loaded gsd files.</para>
    /// </summary>
    public class GsdmlManager : IGsdmlManager, IDisposable
    {
        /// <summary>
        /// A validation delegate that accepts every device by returning Result.Ok().
        /// </summary>
        private static readonly Func<IGsdmlDevice, Result> DefaultGsdFileValidation = gsdmlDevice => Result.Ok();
        /// <summary>
        /// Passed to the utilities builder as its ProfileEncryptionKey, and also used by
        /// IsAddonTest as the substring that marks an add-on file name.
        /// </summary>
        private const string ProfileEncryptionKey = "DORRORO_AddOnModules";
        private  readonly string assemblyPath = ApplicationPaths.ExeFolderPath;
        /// <summary>
        /// Set both by the background image task and by AddImage, always to the same GSD folder
        /// under the executable path.
        /// </summary>
        private string dorroroGsdmlDirectory;
        /// <summary>
        /// Stays null until the background task started in the constructor has finished, so
        /// GetImage checks it before use.
        /// </summary>
        private GsdmlImagesParser imageParser;
        /// <summary>
        /// Created once and refilled on every read of Devices, so all callers share this one list
        /// instance.
        /// </summary>
        private List<IGsdmlDevice> devices;
        private ILanguageManager languageManager;
        private IGsdmlTypeCreator gsdmlCreator;

        #region active data scanning ready events

        /// <summary>
        /// False from construction until NotifyLoaded runs, normally when the base reports that all
        /// files are loaded.
        /// </summary>
        public bool Ready { get; private set; }
        public event EventHandler<GsdmlFileLoadedEventArgs> OnFileListChanged;
        public event EventHandler<EventArgs> OnLoaded;

        #endregion

        /// <summary>
        /// Each read clears the shared list and refills it from GetDevices. A list obtained earlier
        /// therefore changes its content on the next read by anyone.
        /// </summary>
        public IList<IGsdmlDevice> Devices
        {
            get
            {
                devices.Clear();
                devices.AddRange(GetDevices().ToList());
                return devices;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public GsdmlManager(ILanguageManager languageManager)
        {
            devices = new List<IGsdmlDevice>();
            // Ready stays false here; only the NotifyFilesLoaded callback or a direct NotifyLoaded
            // call sets it.
            Ready = false;

            // we don't need synchronous access
            Task.Factory.StartNew(() => LoadGsdmlImages());

            // This creator builds the placeholder modules for unknown devices or modules, and the
            // empty IoData object in GetModuleIOData.
            gsdmlCreator = new GsdmlManagerFactory().Create();

            // Build returns a Result rather than throwing. The GSD folder, the change and load
            // callbacks, a domain factory, the key and the add-on file test are handed to the base
            // through it.
            var builder = new GsdmlManagerUtilitiesBuilder()
            {
                GsdDirectory = Path.Combine(assemblyPath, "GSD"),
                NotifyFileChanged = NotifyFileChanged,
                NotifyFilesLoaded = NotifyFilesLoaded,
                GsdmlDomainFactory = new GsdmlManagerFactory(),
                ProfileEncryptionKey = ProfileEncryptionKey,
                IsAddon = IsAddonTest
            }.Build();

            // The base object is always created, so GsdmlManagerBase is never null, even when the
            // builder failed and Init was skipped.
            GsdmlManagerBase = new GsdmlManagerBase();

            if (builder.IsSuccess)
            {
                GsdmlManagerBase.Init(builder.Value);
            }
            else
            {
                // On a failed build only the error is logged; construction continues and lookups
                // then go to an uninitialised base.
                DorroroLogger.Error(builder.ErrorMessage);
            }

            this.languageManager = languageManager;
            // The subscription keeps the base's language in step with the UI culture. A null
            // languageManager throws here, after the base has already been set up.
            this.languageManager.LanguageChanged += LanguageManager_LanguageChanged;
        }

        /// <summary>
        /// Only the file name is checked, with a case-sensitive Contains. Example:
        /// "x\DORRORO_AddOnModules_1.xml" is an add-on, "dorroro_addonmodules.xml" is not, and a
        /// folder named with the key does not count.
        /// </summary>
        private bool IsAddonTest(string filePath)
        {
            if (Path.GetFileName(filePath).Contains(ProfileEncryptionKey))
            {
                return true;
            }
            return false;
        }

        private void LanguageManager_LanguageChanged(object sender, EventArgs e)
        {
            // Passes the manager's current UI culture to the base each time the language changes;
            // the base method is called by its name as it stands.
            GsdmlManagerBase.SetLangugage(languageManager.CurrentUICulture);
        }

        /// <summary>
        /// Given to the builder as NotifyFilesLoaded, so the base's completion signal goes through
        /// the public NotifyLoaded.
        /// </summary>
        private void NotifyFilesLoaded()
        {
            NotifyLoaded();
        }

        /// <summary>
        /// Invoked synchronously by the base once per reported profile, so handlers run on the
        /// thread the base calls back from.
        /// </summary>
        private void NotifyFileChanged(IGsdmlProfile profile)
        {
            OnFileListChanged?.Invoke(this, new GsdmlFileLoadedEventArgs() { Profile = profile });
        }

        public void NotifyLoaded()
        {
            // Ready is set before the event fires, so OnLoaded handlers already see Ready as true.
            Ready = true;
            OnLoaded?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// register the Pronet library directory and subdirectories for neccecary images
        /// </summary>
        private void LoadGsdmlImages()
        {
            // Runs on a thread-pool task started in the constructor, so it can finish after the
            // constructor has returned.
            dorroroGsdmlDirectory = Path.Combine(assemblyPath, "GSD");
            imageParser = new GsdmlImagesParser(dorroroGsdmlDirectory);
        }

        /// <summary>
        /// manually load a file path and append it to the list of gsdml files
        /// </summary>
        /// <param name="file"></param>
        /// <returns>returns the result of adding this file</returns>
        public IGsdmlFileResult AddFile(string file, Func<IGsdmlProfile, Result> fileValidationAction = null)
        {
            // Delegates to the base; a null validation action is passed through unchanged.
            var result = GsdmlManagerBase.AddFile(file, fileValidationAction);
            return result;
        }

        public IGsdmlFileResult LoadFileManually(string file, Func<IGsdmlProfile, Result> fileValidationAction = null)
        {
            var result = GsdmlManagerBase.AddFile(file, fileValidationAction);
            // The path becomes the default profile whatever the add result reports, and the add
            // result is still returned to the caller.
            GsdmlManagerBase.SetDefaultProfile(file);        
            return result;
        }

        public void SetDefaultProfile(string filePath)
        {
            // Setting a default profile also adds the file again through LoadFileManually, with no
            // validation action.
            LoadFileManually(filePath);
        }

        public IGsdmlFileResult AddDirectory(string path)
        {
            var result = GsdmlManagerBase.AddDirectory(path);
            return result;
        }

        /// <summary>
        /// Null is returned both when the base reports failure and when it succeeds with a null
        /// device.
        /// </summary>
        public IGsdmlDevice GetDevice(ushort vendorId, ushort deviceId)
        {
            Result<IGsdmlDevice> foundItem = GsdmlManagerBase.GetDevice(vendorId, deviceId);
            if (foundItem.IsSuccess)
            {
                var item = foundItem.Value;
                if (item != null)
                    return item;
            }
            return null;
        }

        public string GetImage(ushort vendorId, ushort deviceId, string orderNumber)
        {
            string imagePath = string.Empty;

            // The parser or its image table may not exist yet while the background task runs, and
            // in that case the method returns an empty string.
            if (imageParser != null && imageParser.Images != null)
            {
                // Vendor and device ids are turned into hex text with ConvertToHex4(true) to match
                // the parser's keys.
                var imageFile = imageParser.GetImage(vendorId.ConvertToHex4(true), deviceId.ConvertToHex4(true), orderNumber);

                if (!string.IsNullOrEmpty(imageFile))
                {
                    // The returned path is relative to a rooted GSD folder, not absolute: an image
                    // file "dev.bmp" gives "\GSD\dev.bmp" on Windows.
                    imagePath = Path.Combine("\\GSD", imageFile);
                }
            }

            return imagePath;
        }

        public void AddImage(ushort vendorId, ushort deviceId, string orderNumber, string filePath)
        {
            // A null or empty source path makes this a no-op.
            if (!string.IsNullOrEmpty(filePath))
            { 
                // The directory is set again here so the copy target is known even if the
                // background task has not run yet.
                dorroroGsdmlDirectory = Path.Combine(assemblyPath, "GSD");
                var fileName = Path.GetFileName(filePath);
                CopyImage(filePath, fileName);
                // Only the file name is registered, not the source path, so the parser finds the
                // image inside the GSD folder after the copy.
                IGsdmlImage image = new GsdmlImage(vendorId.ConvertToHex4(true), deviceId.ConvertToHex4(true), orderNumber, fileName);
                imageParser.AddImage(dorroroGsdmlDirectory, image);
            }
        }

        /// <summary>
        /// Copies only when the source exists and no file of that name is in the GSD folder yet. An
        /// existing file with the same name is kept, and AddImage still registers that file name.
        /// </summary>
        private void CopyImage(string filePath, string fileName)
        {
            var imagePath = filePath;
            var targetDir = Path.Combine(dorroroGsdmlDirectory, fileName);
            if (File.Exists(imagePath))
            {
                if (!File.Exists(targetDir))
                {
                    File.Copy(imagePath, targetDir, true);
                    // Pauses 30 ms after a copy, before AddImage registers the image with the
                    // parser.
                    System.Threading.Thread.Sleep(30);
                }
            }
        }

        /// <summary>
        /// Returns a list of available devices residing in the loaded gsd profiles
        /// </summary>
        /// <returns></returns>
        public IList<IGsdmlDevice> GetDevices()
        {
            // Cast and ToList build a new list on each call, so the caller's list is separate from
            // the base's list, though the device objects are the same.
            Result<IList<IGsdmlDevice>> foundDevices = GsdmlManagerBase.GetDevices();
            if (foundDevices.IsSuccess)
            {
                return foundDevices.Value.Cast<IGsdmlDevice>().ToList();
            }
            return new List<IGsdmlDevice>();
        }

        public IList<IGsdmlModule> GetAllModules(string orderNumber)
        {

            // Looks up modules by order number alone, with no vendor or device id.
            Result<IList<IGsdmlModule>> find = GsdmlManagerBase.GetAllModules(orderNumber);
            if (find.IsSuccess)
            {
                return find.Value.Cast<IGsdmlModule>().ToList();
            }
            return new List<IGsdmlModule>();
        }

        public IList<IGsdmlModule> GetModules(ushort vendorId, ushort deviceId, string orderNumber)
        {
            IList<IGsdmlModule> result = new List<IGsdmlModule>();
            // Ident numbers are passed without the ExtraTreatment mapping used by GetModule; the
            // trailing flag is true, as in the other module lookups.
            Result<IList<IGsdmlModule>> find = GsdmlManagerBase.GetModules(vendorId, deviceId, orderNumber, true);
            if (find.IsSuccess)
            {
                return find.Value.Cast<IGsdmlModule>().ToList();
            }
            return result;
        }

        public IList<IGsdmlModule> GetModules(ushort vendorId, ushort deviceId, uint moduleIdentNumber)
        {
            IList<IGsdmlModule> result = new List<IGsdmlModule>();
            // This overload selects by module ident number instead of order number and also skips
            // the ExtraTreatment mapping.
            Result<IList<IGsdmlModule>> find = GsdmlManagerBase.GetModules(vendorId, deviceId, moduleIdentNumber, true);
            if (find.IsSuccess)
            {
                return find.Value.Cast<IGsdmlModule>().ToList();
            }
            return result;
        }

        public IList<IGsdmlModule> GetMultifieldbusModules(ushort vendorId, ushort deviceId, string dapOrderNumber, bool filterMfModules)
        {

            IList<IGsdmlModule> result = new List<IGsdmlModule>();
            // filterMfModules is passed to the base unchanged, and failure gives an empty list.
            Result<IList<IGsdmlModule>> find = GsdmlManagerBase.GetMultifieldbusModules(vendorId, deviceId, dapOrderNumber, filterMfModules);
            if (find.IsSuccess)
            {
                return find.Value.Cast<IGsdmlModule>().ToList();
            }
            return result;
        }

        public IList<IGsdmlModule> GetUseableModulesFromDap(ushort vendorId, ushort deviceId, uint dapModuleIdentNumber)
        {
            IList<IGsdmlModule> result = new List<IGsdmlModule>();
            // The modules are selected by the ident number of the DAP module.
            Result<IList<IGsdmlModule>> find = GsdmlManagerBase.GetUseableModulesFromDap(vendorId, deviceId, dapModuleIdentNumber, true);
            if (find.IsSuccess)
            {
                return find.Value.Cast<IGsdmlModule>().ToList();
            }
            return result;
        }

        public IGsdmlModule GetModule(ushort vendorId, ushort deviceId, uint moduleIdentNumber, uint submoduleIdentNumber, string orderNumber, string virtualModuleItemId, string dapOrderNumber)
        {
            IGsdmlModule foundItem = null;

            // The device is checked first so the placeholder can tell an unknown device from an
            // unknown module.
            Result<IGsdmlDevice> find = GsdmlManagerBase.GetDevice(vendorId, deviceId);
            if (find.IsFailure)
            {
                return CreateMissingDeviceModule(moduleIdentNumber);
            }

            // The ident numbers may be replaced for particular vendor and device pairs before the
            // lookup; the submodule mapping also depends on the original module ident number.
            var mid = ExtraTreatment.ReplaceModuleIdentNumber(vendorId, deviceId, moduleIdentNumber);
            var smid = ExtraTreatment.ReplaceSubmoduleIdentNumber(vendorId, deviceId, moduleIdentNumber, submoduleIdentNumber);
            var module = GsdmlManagerBase.GetModule(vendorId, deviceId, mid, smid, orderNumber, virtualModuleItemId, dapOrderNumber, true);
            if (module.IsSuccess)
            {
                var item = module.Value;
                if (item != null)
                    foundItem = item;
            }

            if (foundItem != null)
                return foundItem;


            // Both placeholders carry the caller's original, unmapped module ident number. If the
            // device is unknown, the text uses the unknown-device description; if the device is
            // known but no module matches, it uses the unknown-module description.
            return CreateMissingModuleModule(moduleIdentNumber);
        }

        private IGsdmlModule CreateMissingModuleModule(uint moduleIdentNumber)
        {
            IGsdmlModule result = gsdmlCreator.Create<IGsdmlModule>();
            result.Name = Properties.Resources.Msg_DorroroCore_Gsdml_GsdmlManager_UnknownModule;
            result.InfoText = string.Format(Properties.Resources.Msg_DorroroCore_Gsdml_GsdmlManager_UnknownModuleDescription, moduleIdentNumber.ConvertToHex8(true));
            result.IsGsdmlAvailable = false;
            return result;
        }
        /// <summary>
        /// Same as CreateMissingModuleModule except for the description resource, which reports the
        /// device as unknown.
        /// </summary>
        private IGsdmlModule CreateMissingDeviceModule(uint moduleIdentNumber)
        {
            IGsdmlModule result = gsdmlCreator.Create<IGsdmlModule>();
            result.Name = Properties.Resources.Msg_DorroroCore_Gsdml_GsdmlManager_UnknownModule;
            result.InfoText = string.Format(Properties.Resources.Msg_DorroroCore_Gsdml_GsdmlManager_UnknownDeviceDescription, moduleIdentNumber.ConvertToHex8(true));
            result.IsGsdmlAvailable = false;
            return result;
        }

        /// <summary>
        /// Returns null when no loaded profile has a device for this order number.
        /// </summary>
        public IGsdmlDevice GetGsdmlDevice(string orderNumber)
        {

            Result<IGsdmlDevice> item = GsdmlManagerBase.GetDevice(orderNumber);
            if (item.IsSuccess)
            {
                var device = item.Value;
                if (device != null)
                    return device;
            }
            return null;
        }

        /// <summary>
        /// Set once in the constructor and exposed so callers can reach base functions this class
        /// does not wrap.
        /// </summary>
        public GsdmlManagerBase GsdmlManagerBase { get; }

        public IGsdmlModuleConfigurationRecords GetModuleParameters(ushort vendorId, ushort deviceId, uint moduleIdentNumber, uint submoduleIdentNumber, string orderNumber, IGsdmlVirtualSubmoduleItems virtualSubmoduleItems)
        {
            IGsdmlModuleConfigurationRecords foundRecords = null;

            var mid = ExtraTreatment.ReplaceModuleIdentNumber(vendorId, deviceId, moduleIdentNumber);
            var smid = ExtraTreatment.ReplaceSubmoduleIdentNumber(vendorId, deviceId, moduleIdentNumber, submoduleIdentNumber);

            // virtualSubmoduleItems must not be null. With items, all their ids go into one query,
            // for example ids [A, B, C] in a single call.
            if (virtualSubmoduleItems.Items.Any())
            {
                var ids = virtualSubmoduleItems.Items.Select(p => p.Id).ToList();
                var submodule = GsdmlManagerBase.GetModuleParameters(vendorId, deviceId, mid, smid, orderNumber, ids);
                if (submodule.IsSuccess)
                {
                    foundRecords = submodule.Value;
                }

                // If the id query fails or returns no records, the lookup is repeated with an
                // empty id.
                if (foundRecords == null || !foundRecords.Records.Any())
                {
                    var subEmptyModule = GsdmlManagerBase.GetModuleParameters(vendorId, deviceId, mid, smid, orderNumber, string.Empty);
                    if (subEmptyModule.IsSuccess)
                    {
                        foundRecords = subEmptyModule.Value;
                    }
                }

                // Newer ET200iSP modules were regarded as normal I/O modules, so we should remove the first watchdog module record
                if (foundRecords != null && foundRecords.Records.Any() && orderNumber.Contains(ExtraTreatment.Et200iSPWatchdogModule))
                {
                    // Removes the first record in place on the object returned by the base. This
                    // needs a non-null orderNumber whenever records were found.
                    foundRecords.Records.Remove(foundRecords.Records[0]);
                }
            }
            else
            {
                // Without virtual submodule items only the empty-id query is made, and its failure
                // gives null.
                var module = GsdmlManagerBase.GetModuleParameters(vendorId, deviceId, mid, smid, orderNumber, string.Empty);
                if (module.IsSuccess)
                {
                    foundRecords = module.Value;
                }
            }

            return foundRecords;
        }

        public IGsdmlModuleConfigurationRecords GetModuleParameters(ushort vendorId, ushort deviceId, uint moduleIdentNumber, uint submoduleIdentNumber, string orderNumber, string virtualSubmoduleItemId)
        {
            IGsdmlModuleConfigurationRecords foundRecords = null;

            var mid = ExtraTreatment.ReplaceModuleIdentNumber(vendorId, deviceId, moduleIdentNumber);
            var smid = ExtraTreatment.ReplaceSubmoduleIdentNumber(vendorId, deviceId, moduleIdentNumber, submoduleIdentNumber);

            // Single-id variant: there is no fallback to an empty id and no record removal, so
            // failure returns null.
            var module = GsdmlManagerBase.GetModuleParameters(vendorId, deviceId, mid, smid, orderNumber, virtualSubmoduleItemId);
            if (module.IsSuccess)
            {
                foundRecords = module.Value;
            }

            return foundRecords;
        }

        public IGsdmlIoData GetModuleIOData(ushort vendorId, ushort deviceId, uint moduleIdentNumber, uint submoduleIdentNumber, string orderNumber, int subslotNumber, IGsdmlVirtualSubmoduleItems virtualSubmoduleItems)
        {
            IGsdmlIoData result = null;

            var mid = ExtraTreatment.ReplaceModuleIdentNumber(vendorId, deviceId, moduleIdentNumber);
            var smid = ExtraTreatment.ReplaceSubmoduleIdentNumber(vendorId, deviceId, moduleIdentNumber, submoduleIdentNumber);

            // virtualSubmoduleItems must not be null. The result starts as a fresh empty IoData,
            // so in this branch a failed lookup returns that empty object and not null.
            if (virtualSubmoduleItems.Items.Any())
            {
                result = gsdmlCreator.Create<IGsdmlIoData>();
                // Subslot 0 selects every item; otherwise only items fixed in that subslot are
                // kept. For items A fixed in {1} and B in {2}: subslot 2 gives [B], subslot 0
                // gives [A, B], and subslot 3 gives none.
                var subs = virtualSubmoduleItems.Items.Where(p => subslotNumber == 0 || p.FixedInSubslots.Contains(subslotNumber)).ToList();
                if (subs.Any())
                {
                    var ids = subs.Select(p => p.Id).ToList();
                    var find = GsdmlManagerBase.GetIoData(vendorId, deviceId, mid, smid, orderNumber, ids);
                    if (find.IsSuccess)
                    {
                        result = find.Value;
                    }
                }
                else
                {
                    // When no item fits the subslot, the I/O data is queried with an empty id
                    // instead.
                    var emptyFind = GsdmlManagerBase.GetIoData(vendorId, deviceId, mid, smid, orderNumber, string.Empty);
                    if (emptyFind.IsSuccess)
                    {
                        result = emptyFind.Value;
                    }
                }
            }
            else
            {
                // Without items, failure leaves the result null rather than an empty object.
                var find = GsdmlManagerBase.GetIoData(vendorId, deviceId, mid, smid, orderNumber, string.Empty);
                if (find.IsSuccess)
                {
                    result = find.Value;
                }
            }

            return result;
        }

        public IGsdmlIoData GetModuleIOData(ushort vendorId, ushort deviceId, uint moduleIdentNumber, uint submoduleIdentNumber, string orderNumber, string virtualSubmoduleItemId)
        {
            var mid = ExtraTreatment.ReplaceModuleIdentNumber(vendorId, deviceId, moduleIdentNumber);
            var smid = ExtraTreatment.ReplaceSubmoduleIdentNumber(vendorId, deviceId, moduleIdentNumber, submoduleIdentNumber);

            // Single-id variant that returns null on failure.
            var find = GsdmlManagerBase.GetIoData(vendorId, deviceId, mid, smid, orderNumber, virtualSubmoduleItemId);
            if (find.IsSuccess)
            {
                return find.Value;
            }
            return null;
        }

        /// <summary>
        /// Returns a class with information to an element of the array "ErrorTypeList" (if there is an element with the matching error type)
        /// If extended error type parameter is incorrect it tries to search for the error type parameter without the ext. err. type parameter. 
        /// For additional information see IEC 61158-6-10
        /// </summary>
        /// <param name="vendorId"></param>
        /// <param name="deviceId"></param>
        /// <param name="errorType">error type can be found at channel diagnosis</param>
        /// <param name="api">api normaly = 0</param>
        public IGsdmlChannelError GetChannelError(ushort vendorId, ushort deviceId, ushort errorType, uint api)
        {
            // Returns null when the base finds no entry or fails.
            var result = GsdmlManagerBase.GetChannelError(vendorId, deviceId, errorType, api);
            if (result.IsSuccess)
            {
                return result.Value;
            }
            return null;

        }

        /// <summary>
        /// Returns a class with information to an element of the array "ErrorTypeList" (if there is an element with the matching error type)
        /// If extended error type parameter is incorrect it won't find an entry
        /// For additional information see IEC 61158-6-10
        /// </summary>
        /// <param name="vendorId"></param>
        /// <param name="deviceId"></param>
        /// <param name="errorType">error type can be found at channel diagnosis</param>
        /// <param name="extErrorType">ext err type see .pdf or gsdml files for this error type</param>
        /// <param name="api">api normaly = 0</param>
        public IGsdmlChannelError GetExtChannelError(ushort vendorId, ushort deviceId, ushort errorType, ushort extErrorType, uint api)
        {
            // Unlike GetChannelError, the extended error type must match too; null when nothing is
            // found.
            var result = GsdmlManagerBase.GetExtChannelError(vendorId, deviceId, errorType, extErrorType, api);
            if (result.IsSuccess)
            {
                return result.Value;
            }
            return null;
        }

        public IGsdmlManufacturerSpecificDiagnosis GetManufacturerSpecificDiagnosis(ushort vendorId, ushort deviceId, ushort structureIdentifier)
        {
            // Looks up the manufacturer-specific diagnosis entry for the structure identifier;
            // null on failure.
            var result = GsdmlManagerBase.GetManufacturerSpecificDiagnosis(vendorId, deviceId, structureIdentifier);
            if (result.IsSuccess) 
            {
                return result.Value;
            }

            return null;
        }

        /// <summary>
        /// Override point for derived classes; in this class it releases nothing in either mode.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {

        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            // Suppressing finalization after an explicit Dispose stops the finalizer from calling
            // Dispose(false) as well.
            GC.SuppressFinalize(this);
        }

        // Use C# destructor syntax for finalization code.
        ~GsdmlManager()
        {
            // Simply call Dispose(false).
            Dispose(false);
        }
    }
}
