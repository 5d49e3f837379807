/*
 * Keeps an in-memory collection of parsed GSDML device descriptions and answers lookups against
 * it. The constructor starts a background worker that reads every .xml file in the GSD folder
 * under the application path. Each file goes through AddFile, which parses and validates it and
 * then decides whether it is a new device, a newer version of one already held, or an older one;
 * accepted files and their images are copied into that folder and OnFilelistChanged is raised.
 * LoadFileManually takes the same path but replaces any existing entry without comparing dates.
 * The remaining public methods find devices by vendor id and device id, ignoring case, and pass
 * module, parameter, IO and diagnosis queries on to the matching device. The device list and the
 * file-name lists are shared between the worker thread and callers, and Ready and OnLoaded only
 * signal once the initial load has finished.
 */
namespace Dorroro.Gsdml
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading;

    using Velteza.Common.Base;
    using Velteza.Services.Interfaces;

    using Gsdml.Cache;
    using Gsdml.ChannelErrors.Domain;
    using Gsdml.Extensions;
    using Gsdml.Interfaces;
    using Dorroro.Utilities;
    using Dorroro.Utilities.SerializableCollections;
    using IoModuleRanges;

    /// <summary>
    /// Manager class to manage gsdml files. Devices are read in from the specified gsdml directory.
    /// </summary>
    public class GsdmlManager : IGsdmlManager, IDisposable
    {
        #region Fields

        private readonly string step7GsdmlDirectory = @"C:\Program Files\Siemens\Step7\S7DATA\GSD";
        /// <summary>
        /// Base folder; the GSD subfolder beneath it is both the load source and the copy target.
        /// </summary>
        private readonly string assemblyPath = DorroroPath.DorroroAppPath;

        /// <summary>
        /// Set to the GSD subfolder of assemblyPath by LoadGsdmlImages, LoadDorroroGsdmlFiles and
        /// AddImage. AddFile, LoadFileManually and the image copy helpers use it as their
        /// destination.
        /// </summary>
        private string dorroroGsdmlDirectory;

        /// <summary>
        /// Names of xml files known to be in the GSD folder. AddFile copies a file into the folder
        /// only when its name is not listed here.
        /// </summary>
        private readonly List<string> dirFileNames;
        /// <summary>
        /// Names of files that AddFile accepted past validation. A later file with a name already
        /// listed here is reported as older without being parsed.
        /// </summary>
        private readonly List<string> loadedFileNames;

        /// <summary>
        /// The device store. Every lookup below searches it in insertion order, and entries can
        /// share a vendor/device id pair.
        /// </summary>
        private readonly SerializableCollection<IGsdmlDevice> devices;
        private readonly ICachingManager cachingManager;
        private GsdmlImagesParser imageParser;
        private readonly BackgroundWorker worker;

        #endregion

        #region Properties

        /// <summary>
        /// False until the worker has finished the initial load. It is set just before OnLoaded
        /// fires.
        /// </summary>
        public bool Ready { get; set; }

        /// <summary>
        /// AddFile appends every file that parses, before its outcome is known, so rejected and
        /// older files appear here too. The other four instance lists are only emptied by
        /// ClearResults in this class; per-call outcomes are returned in AddFilesResult instead.
        /// </summary>
        public List<string> AddedFiles { get; private set; }

        public List<string> UpdatedFiles { get; private set; }

        public List<string> OlderFiles { get; private set; }

        public List<string> OtherFiles { get; private set; }

        public List<string> FailedFiles { get; private set; }

        /// <summary>
        /// Gets the file names in the DorroRo.gsdml directory.
        /// </summary>
        public List<string> DirFileNames
        {
            // Returns the live list, not a copy, so callers see later additions made by AddFile.
            get { return this.dirFileNames; }
        }

        /// <summary>
        /// Gets the range parser.
        /// </summary>
        public RangeParser RangeParser { get; }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="GsdmlManager"/> class.
        /// </summary>
        /// <param name="cachingManager">
        /// The caching manager.
        /// </param>
        public GsdmlManager(ICachingManager cachingManager)
        {
            this.cachingManager = cachingManager;
            // Registered on the caching manager, which is later handed to every GsdmlParser this
            // class creates.
            this.cachingManager.RegisterType<AllowedValuesCache>();
            this.Ready = false;

            this.devices = new SerializableCollection<IGsdmlDevice>();
            this.dirFileNames = new List<string>();
            this.loadedFileNames = new List<string>();
            AddedFiles = new List<string>();
            UpdatedFiles = new List<string>();
            OlderFiles = new List<string>();
            OtherFiles = new List<string>();
            FailedFiles = new List<string>();
            // One range parser built from ranges.xml and shared by every GsdmlParser constructed
            // here.
            this.RangeParser = new RangeParser("ranges.xml");

            // The worker starts before the constructor returns, so the initial load runs on a
            // thread-pool thread while the instance is already in use. DoWork never reads
            // CancellationPending, so a cancellation request does not cut the load short.
            worker = new BackgroundWorker();
            worker.DoWork += GsdmlWorker_DoWork;
            worker.WorkerSupportsCancellation = true;

            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Raised when a device was changed or added.
        /// </summary>
        public event EventHandler<GsdmlFileLoadedEventArgs> OnFilelistChanged;

        #region Loading

        /// <summary>
        /// Raised when all modules are loaded.
        /// </summary>
        public event EventHandler<EventArgs> OnLoaded;

        /// <summary>
        /// Gets a list of gsdmlDevices.
        /// </summary>
        public SerializableCollection<IGsdmlDevice> Devices
        {
            // Each read calls UpdateData on every device before returning the live collection.
            // GetDevices() returns the same collection without this refresh.
            get
            {
                foreach (var d in this.devices)
                {
                    d.UpdateData();
                }

                return this.devices;
            }
        }

        /// <summary>
        /// Notifies the subscribers.
        /// </summary>
        /// <param name="deviceId">
        /// The device id for Changed device.
        /// </param>
        public void NotifyChanged(string deviceId)
        {
            // The null-conditional call makes this a no-op when there are no subscribers. During
            // the initial load it runs on the worker thread, so handlers run there as well.
            OnFilelistChanged?.Invoke(this, new GsdmlFileLoadedEventArgs { DeviceId = deviceId });
        }

        /// <summary>
        /// Notifies the subscribers.
        /// </summary>
        public void NotifyLoaded()
        {
            // Raised from the worker thread after the initial load.
            OnLoaded?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Empties only the five instance lists. Devices and the file-name lists are left
        /// untouched.
        /// </summary>
        public void ClearResults()
        {
            AddedFiles.Clear();
            UpdatedFiles.Clear();
            OlderFiles.Clear();
            OtherFiles.Clear();
            FailedFiles.Clear();
        }

        /// <summary>
        /// Accepts every device. It is used whenever a caller passes no validation function, which
        /// includes AddDirectory for each of its files.
        /// </summary>
        private static readonly Func<IGsdmlDevice, Result> DefaultGsdFileValidation = gsdmlDevice => Result.Ok();

        /// <summary>
        /// Background worker for async loading o gsdml files.
        /// </summary>
        /// <param name="sender"> The sender. </param>
        /// <param name="e"> The event arguments. </param> 
        private void GsdmlWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Images are loaded before the files so that imageParser exists when files are added;
            // both steps set dorroroGsdmlDirectory, which AddFile later uses as its copy target.
            LoadGsdmlImages();
            LoadDorroroGsdmlFiles();

            // Set before NotifyLoaded so that OnLoaded handlers already see Ready as true. This
            // also happens when the GSD folder is missing and nothing was loaded.
            this.Ready = true;

            NotifyLoaded();
        }

        /// <summary>
        /// Loads the gsdml files in the DorroRo.gsdml directory.
        /// </summary>
        private void LoadDorroroGsdmlFiles()
        {
            // Resolves to assemblyPath\GSD, the same value LoadGsdmlImages set just before.
            this.dorroroGsdmlDirectory = Path.Combine(this.assemblyPath, "GSD");

            // When the folder is missing, no device is loaded and dirFileNames stays empty.
            if (Directory.Exists(this.dorroroGsdmlDirectory))
            {
                // The folder's names are collected before any file is added. That way AddFile
                // finds each name already listed and does not copy the folder's files onto
                // themselves. The extension test is case-sensitive, so a file ending in .XML is
                // skipped.
                foreach (var path in Directory.GetFiles(this.dorroroGsdmlDirectory))
                {
                    if (Path.GetExtension(path) == ".xml")
                    {
                        this.dirFileNames.Add(new FileInfo(path).Name);
                    }
                }

                // Any exception thrown by AddDirectory is not caught here, so it would end DoWork
                // before Ready is set.
                AddDirectory(this.dorroroGsdmlDirectory);

                // Replaces the folder listing with only the names AddFile accepted. Files that
                // failed to parse or validate, or were caught as duplicate names, drop out.
                this.dirFileNames.Clear();
                this.dirFileNames.AddRange(this.loadedFileNames);
            }
        }

        /// <summary>
        /// Loads the gsdml images.
        /// </summary>
        private void LoadGsdmlImages()
        {
            this.dorroroGsdmlDirectory = Path.Combine(this.assemblyPath, "GSD");
            // The image parser reads the same GSD folder. It is created before the files are
            // loaded, so GetImage and AddImage have a parser once loading starts.
            this.imageParser = new GsdmlImagesParser(this.dorroroGsdmlDirectory);
        }

        /// <summary>
        /// Checks if the device is already containted in the the gsdml file repository.
        /// </summary>
        /// <param name="device">
        /// The device.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        private bool ContainsDevice(IGsdmlDevice device)
        {
            // Returns true only when a device with the same ids is already held and its FileDate
            // is later than the candidate's. Add-on devices never count. For example, a held file
            // dated 2021 and a candidate dated 2020 gives true, and AddFile reports the candidate
            // as older. Equal dates give false, so an equal-date file with the same ids is added
            // as a further entry.
            var dev = GetDevice(device.VendorId, device.DeviceId);

            if (device.IsAddOn)
            {
                return false;
            }

            if (dev != null)
            {
                if (dev.FileDate > device.FileDate)
                {
                    return true;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Checks if a newer version of a device file is available as the device file in the device list.
        /// </summary>
        /// <param name="newDevice">
        /// The device.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        private bool ContainsOlderEntry(IGsdmlDevice newDevice)
        {
            // Returns true only when the first held device with the same ids also has the same
            // DeviceName, ignoring case, and an earlier FileDate. If the names differ, this is
            // false and AddFile falls through to ContainsDevice.
            var dev = GetDevice(newDevice.VendorId, newDevice.DeviceId);

            if (newDevice.IsAddOn)
            {
                return false;
            }

            if (dev != null
                && dev.DeviceName.Equals(newDevice.DeviceName, StringComparison.InvariantCultureIgnoreCase)
                && dev.FileDate < newDevice.FileDate)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Removes the device from the list of devices.
        /// </summary>
        /// <param name="device">
        /// The device in the list of devices.
        /// </param>
        private void RemoveFile(IGsdmlDevice device)
        {
            // Removes the first device GetDevice finds with the candidate's ids, which need not be
            // the same object as the argument.
            var dev = GetDevice(device.VendorId, device.DeviceId);

            devices.Remove(dev);
        }

        #endregion

        #region Handling of Files

        /// <summary>
        /// Adds a file.
        /// </summary>
        /// <param name="file">
        /// The file.
        /// </param>
        /// <param name="fileValidationAction">
        /// Validates the gsd file, if it is compatible for use.
        /// </param>
        public AddFilesResult AddFile(string file, Func<IGsdmlDevice, Result> fileValidationAction = null)
        {
            // A null validator means every parsed device is accepted.
            var validateFileCompatibility = fileValidationAction ?? DefaultGsdFileValidation;

            var result = new AddFilesResult();

            try
            {
                // A file that is not recognised as GSDML is reported under OtherFiles, and nothing
                // else changes.
                var parseResult = GsdmlParser.TryToGetGsdmlFile(file);
                if (parseResult.IsSuccess)
                {
                    var fileInfo = new FileInfo(file);
                    var fileName = fileInfo.Name;

                    AddedFiles.Add(file);

                    // The check uses only the file name, so a same-named file from another folder
                    // is reported as older without being parsed. A path with no parent directory
                    // takes the same branch.
                    if (!loadedFileNames.Contains(fileName) && fileInfo.Directory != null)
                    {
                        var sourceDirectory = fileInfo.Directory.FullName;
                        var path = Path.Combine(this.dorroroGsdmlDirectory, fileName);
                        // The folder is created here so that the image and file copies below have
                        // a target.
                        if (!Directory.Exists(this.dorroroGsdmlDirectory))
                        {
                            Directory.CreateDirectory(this.dorroroGsdmlDirectory);
                        }

                        // A full parse, which produces the device object that the rest of this
                        // block works with.
                        var parser = new GsdmlParser(file, this.RangeParser, parseResult.Value, this.cachingManager);

                        var device = parser.Device;

                        // Validation runs before any state changes. A rejected device leaves the
                        // device list, the name lists and the folder untouched, and its name stays
                        // out of loadedFileNames, so the file can be tried again.
                        var validationResult = validateFileCompatibility(device);
                        if(validationResult.IsFailure)
                        {
                            result.FailedFiles.Add(file);
                            result.ValidationResults.Add(validationResult);
                            return result;
                        }

                        // The newer-version check comes first. A newer file with the same ids and
                        // name replaces the held entry instead of sitting beside it.
                        if (ContainsOlderEntry(device))
                        {
                            RemoveFile(device);
                            devices.Add(device);
                            // Images are taken from the folder the xml came from and copied into
                            // the GSD folder.
                            CopyImagesFromGsdmlFile(sourceDirectory, device);
                            result.UpdatedFiles.Add(file);
                            this.NotifyChanged(device.DeviceId);
                        }
                        else if (!ContainsDevice(device))
                        {
                            devices.Add(device);
                            CopyImagesFromGsdmlFile(sourceDirectory, device);
                            result.AddedFiles.Add(file);
                            this.NotifyChanged(device.DeviceId);
                        }
                        else
                        {
                            // Reached only when a held device with the same ids has a later
                            // FileDate.
                            result.OlderFiles.Add(file);
                        }

                        // The xml is copied into the GSD folder whatever the outcome above,
                        // including older files. Existing targets are never overwritten.
                        if (!dirFileNames.Contains(fileName))
                        {
                            dirFileNames.Add(fileName);

                            if (!File.Exists(path))
                            {
                                File.Copy(file, path, true);
                            }
                        }

                        // Recorded for every outcome above, so any later file with this name is
                        // short-circuited at the name check.
                        loadedFileNames.Add(fileName);
                    }
                    else
                    {
                        // Either the name was already loaded or the path has no directory.
                        result.OlderFiles.Add(file);
                    }
                }
                else
                {
                    result.OtherFiles.Add(file);
                }
            }
            catch
            {
                // Any exception from parsing, validation, copying or event handlers lands here.
                // Changes made before the throw, such as a device already added to the list, are
                // kept.
                result.FailedFiles.Add(file);
            }

            return result;
        }

        /// <summary>
        /// Parses and validates like AddFile, but skips the file-name check and the date
        /// comparison. It replaces the first held device with the same ids, whatever its age, and
        /// reports the file under UpdatedFiles. It copies the images but not the xml, and it does
        /// not touch dirFileNames or loadedFileNames.
        /// </summary>
        public AddFilesResult LoadFileManually(string file, Func<IGsdmlDevice, Result> fileValidationAction = null)
        {
            var validateFileCompatibility = fileValidationAction ?? DefaultGsdFileValidation;

            var result = new AddFilesResult();

            try
            {
                var parseResult = GsdmlParser.TryToGetGsdmlFile(file);
                if (parseResult.IsSuccess)
                {
                    var fileInfo = new FileInfo(file);
                    var fileName = fileInfo.Name;
                    // Directory is null for a path with no parent directory. Reading FullName then
                    // throws, and the file ends up in FailedFiles.
                    var sourceDirectory = fileInfo.Directory.FullName;
                    var path = Path.Combine(this.dorroroGsdmlDirectory, fileName);
                    if (!Directory.Exists(this.dorroroGsdmlDirectory))
                    {
                        Directory.CreateDirectory(this.dorroroGsdmlDirectory);
                    }

                    var parser = new GsdmlParser(file, this.RangeParser, parseResult.Value, this.cachingManager);

                    var device = parser.Device;

                    var validationResult = validateFileCompatibility(device);
                    if (validationResult.IsFailure)
                    {
                        result.FailedFiles.Add(file);
                        result.ValidationResults.Add(validationResult);
                        return result;
                    }

                    // Only one matching entry is removed, even when several devices share these
                    // ids.
                    if (GetDevice(device.VendorId, device.DeviceId) != null)
                    {
                        RemoveFile(device);
                    }
                    devices.Add(device);
                    CopyImagesFromGsdmlFile(sourceDirectory, device);
                    result.UpdatedFiles.Add(file);
                    this.NotifyChanged(device.DeviceId);
                } else
                {
                    result.OtherFiles.Add(file);
                }
            } catch {
                result.FailedFiles.Add(file);
            }

            return result;
        }

        /// <summary>
        /// Adds all files in the directory specified. Only files with .xml extensions are recognized.
        /// </summary>
        /// <param name="path">
        /// The path.
        /// </param>
        /// <exception cref="IOException">
        /// Throws, if the directory does not exists.
        /// </exception>
        public AddFilesResult AddDirectory(string path)
        {
            // Unlike the per-file methods, a missing folder raises an exception instead of being
            // reported in the result.
            if (!Directory.Exists(path))
            {
                throw new IOException("The path (" + path + ") specified to GSDML Manager does not exist.");
            }

            var result = new AddFilesResult();

            foreach (var file in Directory.GetFiles(path))
            {
                if (Path.GetExtension(file) == ".xml")
                {
                    // Each file is added with the default validator, so nothing is rejected for
                    // compatibility here.
                    var addFilesResult = AddFile(file);
                    // Merges each file's outcome lists into the running result.
                    result = result.UnionWith(addFilesResult);
                }

                // The pause follows every directory entry, xml or not. A folder of 100 files adds
                // about 5 seconds.
                Thread.Sleep(50);
            }
            return result;
        }

        #endregion

        #region Get-/Set-Methods

        /// <summary>
        /// Gets the device identified by the vendorId and the deviceId.
        /// </summary>
        /// <param name="vendorId">
        /// The vendor id.
        /// </param>
        /// <param name="deviceId">
        /// The device id.
        /// </param>
        /// <returns>
        /// The <see cref="IGsdmlDevice"/>.
        /// </returns>
        public IGsdmlDevice GetDevice(string vendorId, string deviceId)
        {
            // Iterates a snapshot copy, so changes to the collection during the loop do not
            // disturb it. It returns the first match, comparing both ids without regard to case,
            // or null.
            foreach (var gsdmlDevice in this.devices.ToList())
            {
                if (gsdmlDevice.VendorId.Equals(vendorId, StringComparison.InvariantCultureIgnoreCase)
&& gsdmlDevice.DeviceId.Equals(deviceId, StringComparison.InvariantCultureIgnoreCase))
                {
                    return gsdmlDevice;
                }
            }

            return null;
        }

        public IList<IGsdmlDevice> GetDevices(string vendorId, string deviceId)
        {
            // Returns every device with these ids, in insertion order, or an empty list.
            return this.devices.ToList().Where(p => p.VendorId.Equals(vendorId, StringComparison.InvariantCultureIgnoreCase) && p.DeviceId.Equals(deviceId, StringComparison.InvariantCultureIgnoreCase)).ToList();
        }

        public string GetImage(string vendorId, string deviceId, string orderNumber)
        {
            // An empty string is returned when no image parser exists yet or no image matches.
            var result = string.Empty;

            if (this.imageParser != null && this.imageParser.Images != null)
            {
                var image = this.imageParser.GetImage(vendorId, deviceId, orderNumber);
                if (!string.IsNullOrEmpty(image))
                {
                    // The result is a path beginning with \GSD, not the full folder path under the
                    // application.
                    result = Path.Combine("\\GSD", image);
                }
            }

            return result;
        }

        public void AddImage(string vendorId, string deviceId, string orderNumber, string filePath)
        {
            if (!string.IsNullOrEmpty(filePath))
            {
                // The folder is reset here so that the copy works even if the worker has not yet
                // set it.
                this.dorroroGsdmlDirectory = Path.Combine(this.assemblyPath, "GSD");
                var fileName = Path.GetFileName(filePath);
                CopyImage(filePath, fileName);
                IGsdmlImage newImage = new GsdmlImage(vendorId, deviceId, orderNumber, fileName);
                // The image is registered with the parser even if CopyImage copied nothing.
                this.imageParser.AddImage(this.dorroroGsdmlDirectory, newImage);
            }
        }

        private void CopyImage(string filePath, string fileName)
        {
            var sourcePath = filePath;
            var path = Path.Combine(this.dorroroGsdmlDirectory, fileName);
            // A missing source file is skipped quietly, and an existing target file is kept, not
            // replaced.
            if (File.Exists(sourcePath) && !File.Exists(path))
            {
                File.Copy(sourcePath, path, true);
                Thread.Sleep(30);
            }
        }

        /// <summary>
        /// Gets the devices.
        /// </summary>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public IEnumerable<IGsdmlDevice> GetDevices()
        {
            // Returns the live collection without the UpdateData refresh that the Devices property
            // performs.
            return this.devices;
        }

        ///<summary>
        /// Gets all Modules with Module OrderNumber from all devices (All AutoListet GSDML:Devices). No Diag- or Internal-Submodules are Listet.
        ///<param name="orderNumber">Module OrderNumber.</param>
        ///</summary>
        public IList<IGsdmlModule> GetAllModules(string orderNumber)
        {
            // Collects matching modules from every device. It sets the fail-safe and availability
            // flags on each returned module object, which GetModules does not do.
            IList<IGsdmlModule> modules = new List<IGsdmlModule>();

            foreach (var gsdmlDevice in this.devices.ToList())
            {
                foreach (var m in gsdmlDevice.GetAllModules(orderNumber))
                {
                    m.IsFailSafe = CheckIsFailSafe(m);
                    m.IsGSDMLAvailable = true;
                    modules.Add(m);
                }
            }
            return modules;
        }

        /// <summary>
        /// Gets the module.
        /// </summary>
        /// <param name="vendorId">
        /// DAP Hersteller ID.
        /// </param>
        /// <param name="deviceId">
        /// DAP ID im Geräte-Stammdaten-File.
        /// </param>
        /// <param name="orderNumber">
        /// Module OrderNumber.
        /// </param>
        /// <returns>
        /// The <see cref="IGsdmlModule"/>.
        /// </returns>
        public IList<IGsdmlModule> GetModules(string vendorId, string deviceId, string orderNumber)
        {
            IList<IGsdmlModule> modules = new List<IGsdmlModule>();
            var gsdmlDevices = GetDevices(vendorId, deviceId);
            
            // An unknown vendor/device pair yields an empty list.
            if(!gsdmlDevices.Any())
            {
                return new List<IGsdmlModule>();
            }

            foreach (var gsdmlDevice in gsdmlDevices.ToList())
            {
                foreach (var module in gsdmlDevice.GetAllModules(orderNumber))
                {
                    modules.Add(module);
                }
            }

            return modules;
        }

        public IGsdmlModule GetModule(string vendorId, string deviceId, uint moduleIdentNumber, int submoduleIdentNumber, string orderNumber, string virtualModuleItemId, string dapOrderNumber)
        {
            IGsdmlModule module;

            IGsdmlModule resultModule = null;

            // When no device matches, a placeholder module is returned instead of null. Its text
            // includes the module ident as 8 hex digits and IsGSDMLAvailable is false.
            var gsdmlDevices = GetDevices(vendorId, deviceId);

            if(!gsdmlDevices.Any())
            {
                module = new GsdmlModule
                {
                    Name = Properties.Resources.Msg_Dorroro_Gsdml_GsdmlManager_UnknownModule,
                    InfoText = string.Format(Properties.Resources.Msg_Dorroro_Gsdml_GsdmlManager_UnknownDeviceDescription, moduleIdentNumber.ConvertToHexString(8)),
                    IsGSDMLAvailable = false
                };
                return module;
            }
            foreach (var gsdmlDevice in gsdmlDevices)
            {
                module = gsdmlDevice.GetModule(moduleIdentNumber, submoduleIdentNumber, orderNumber, virtualModuleItemId, dapOrderNumber);

                if (module != null)
                {
                    // The first module found is kept unless a later device is an add-on; each
                    // add-on's module then replaces it. For example, with a base device, add-on A
                    // and add-on B all defining the module, B's module is returned.
                    if (resultModule == null || gsdmlDevice.IsAddOn)
                    {
                        module.IsFailSafe = CheckIsFailSafe(module);
                        module.IsGSDMLAvailable = true;
                        resultModule = module;
                    }
                }
            }

            if (resultModule != null)
            {
                return resultModule;
            }

            // The device is known but none of its entries defines this module, so a placeholder is
            // returned with a different description text.
            module = new GsdmlModule
            {
                Name = Properties.Resources.Msg_Dorroro_Gsdml_GsdmlManager_UnknownModule,
                InfoText = string.Format(Properties.Resources.Msg_Dorroro_Gsdml_GsdmlManager_UnknownModuleDescription, moduleIdentNumber.ConvertToHexString((8))),
                IsGSDMLAvailable = false
            };
            return module;
        }

        private bool CheckIsFailSafe(IGsdmlModule module)
        {
            // A module counts as fail-safe only if its NameId contains "F-" (case-sensitive) and
            // the upper 16 bits of its ident are non-zero. For example, 0x00010020 masks to
            // 0x00010000 and gives true, while 0x00000020 gives false.
            var moduleIdentNumber = module.ModuleIdentNumber.ParseHexToIntNumber();

            var f = (module.NameId.Contains("F-") && (moduleIdentNumber & 0xFFFF0000) > 0);
            return f;
        }

        // Dispose accessor of IGsdmlDevice

        /// <summary>
        /// Disposes all bulky elements of the gsdml device. Should improve memory consumption. 
        /// The device can not be used after this operation.
        /// </summary>
        /// <param name="vendorId">Id of the vendor.</param>
        /// <param name="deviceId">Id of the Device.</param>
        public void DisposeParser(string vendorId, string deviceId)
        {
            // Only the first device with these ids is affected, and an unknown pair is ignored.
            var device = GetDevice(vendorId, deviceId);

            device?.DisposeParser();
        }
        /// <summary>
        /// Gets the first device containing the order number provided.
        /// </summary>
        /// <param name="orderNumber">The order number.</param>
        /// <returns></returns>
        public IGsdmlDevice GetGsdmlDevice(string orderNumber)
        {
            // Returns the first device, in insertion order, that has any module with this order
            // number, or null.
            foreach (var d in this.devices.ToList())
            {
                var modules = d.GetAllModules(orderNumber);
                if (modules.Any())
                {
                    return d;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the module records.
        /// </summary>
        /// <param name="virtualSubmoduleItems">
        /// The virtual submodule items.
        /// </param>
        /// <param name="vendorId">
        /// DAP Hersteller ID.
        /// </param>
        /// <param name="deviceId">
        /// DAP ID im Geräte-Stammdaten-File.
        /// </param>
        /// <param name="moduleIdentNumber">
        /// Module Ident Number.
        /// </param>
        /// <param name="submoduleIdentNumber">
        /// Submodule Ident Number.
        /// </param>
        /// <param name="orderNumber">
        /// Module OrderNumber.
        /// </param>
        /// <returns>
        /// The <see cref="ModuleConfigurationRecords"/>.
        /// </returns>
        public ModuleConfigurationRecords GetModuleParameters(string vendorId, string deviceId, uint moduleIdentNumber, int submoduleIdentNumber, string orderNumber, VirtualSubmoduleItems virtualSubmoduleItems)
        {
            // Returns null when the device is unknown. virtualSubmoduleItems must not be null once
            // a device is found.
            ModuleConfigurationRecords moduleConfigurationRecords = null;

            var device = GetDevice(vendorId, deviceId);

            if (device != null)
            {
                if (virtualSubmoduleItems.Items.Any())
                {
                    moduleConfigurationRecords = new ModuleConfigurationRecords();
                    // Records from all virtual submodule items are merged into one result.
                    foreach (var virtualSubmoduleItem in virtualSubmoduleItems.Items)
                    {
                        var moduleConfigurationRecord = device.GetConfigurationRecords(moduleIdentNumber, submoduleIdentNumber, orderNumber, virtualSubmoduleItem.Id);
                        if (moduleConfigurationRecord != null)
                        {
                            foreach (var record in moduleConfigurationRecord.Records)
                            {
                                moduleConfigurationRecords.Records.Add(record);
                            }
                            // Each item that returns records overwrites FRecord, so the last such
                            // item's value is kept.
                            moduleConfigurationRecords.FRecord = moduleConfigurationRecord.FRecord;
                        }
                    }

                    // When no item produced records, the result is replaced by a query with an
                    // empty item id.
                    if (!moduleConfigurationRecords.Records.Any())
                    {
                        //no config-data for submoduleIdent
                        moduleConfigurationRecords = device.GetConfigurationRecords(moduleIdentNumber, submoduleIdentNumber, orderNumber, string.Empty);
                    }
                }
                else
                {
                    moduleConfigurationRecords = device.GetConfigurationRecords(moduleIdentNumber, submoduleIdentNumber, orderNumber, string.Empty);
                }
            }

            return moduleConfigurationRecords;
        }

        /// <summary>
        /// Gets the module records.
        /// </summary>
        /// <param name="vendorId">DAP Hersteller ID.</param>
        /// <param name="deviceId">DAP ID im Geräte-Stammdaten-File.</param>
        /// <param name="moduleIdentNumber">Module Ident Number.</param>
        /// <param name="submoduleIdentNumber">Submodule Ident Number.</param>
        /// <param name="orderNumber">Module OrderNumber.</param>
        /// <param name="virtualSubmoduleItemId">Virtual Submodule Item Id of IM-Module.</param>
        /// <returns>The <see cref="ModuleConfigurationRecords"/>.</returns>
        public ModuleConfigurationRecords GetModuleParameters(string vendorId, string deviceId, uint moduleIdentNumber,
            int submoduleIdentNumber, string orderNumber, string virtualSubmoduleItemId)
        {
            ModuleConfigurationRecords moduleConfigurationRecords = null;

            var device = GetDevice(vendorId, deviceId);

            if (device != null)
            {
                moduleConfigurationRecords = device.GetConfigurationRecords(moduleIdentNumber, submoduleIdentNumber, orderNumber, virtualSubmoduleItemId);
            }

            return moduleConfigurationRecords; 
        }

        public IoData GetModuleIOData(string vendorId, string deviceId, uint moduleIdentNumber, string sourceSubmoduleIdentNumber, string orderNumber, int subslotNumber, VirtualSubmoduleItems virtualSubmoduleItems)
        {
            IoData ioData = null;

            var device = GetDevice(vendorId, deviceId);
            // Accepts the submodule ident as hex text with or without a 0x or 0X prefix. For
            // example, "0x0010" parses to 16. Parsing happens before the device check, so null or
            // non-hex text throws even for an unknown device.
            var s = sourceSubmoduleIdentNumber;

            if (s.StartsWith("0x") || s.StartsWith("0X"))
            {
                s = s.Remove(0, 2);
            }
            var submoduleIdentNumber = int.Parse(s, NumberStyles.AllowHexSpecifier);

            if (device != null)
            {
                if (virtualSubmoduleItems.Items.Any())
                {
                    ioData = new IoData();
                    // Subslot 0 takes every item. Otherwise an item is kept if it has no
                    // FixedInSubslots, or if that string contains the subslot number's text.
                    foreach (var item in virtualSubmoduleItems.Items.Where(p => { return ((subslotNumber == 0) || string.IsNullOrEmpty(p.FixedInSubslots) || p.FixedInSubslots.Contains(subslotNumber.ToString())); }).ToList())
                    {
                        var itemIoData = device.GetModuleIOData(moduleIdentNumber, submoduleIdentNumber, orderNumber, item.Id);
                        // Sizes are summed across items. For example, inputs of 4 and 2 bytes give
                        // an InputDataSize of 6, with both Input lists appended in order.
                        if (itemIoData.InputDataSize > 0)
                        {
                            ioData.Input.AddRange(itemIoData.Input);
                            ioData.InputDataSize = ioData.InputDataSize + itemIoData.InputDataSize;
                        }
                        if (itemIoData.OutputDataSize > 0)
                        {
                            ioData.Output.AddRange(itemIoData.Output);
                            ioData.OutputDataSize = ioData.OutputDataSize + itemIoData.OutputDataSize;
                        }

                        // IOCS and IOPS lengths are not summed; the last item processed sets them.
                        ioData.IOCS_Length = itemIoData.IOCS_Length;
                        ioData.IOPS_Length = itemIoData.IOPS_Length;
                    }
                }
                else
                {
                    // With no virtual items, the device is queried once with an empty item id.
                    ioData = device.GetModuleIOData(moduleIdentNumber, submoduleIdentNumber, orderNumber, string.Empty);
                }
            }

            return ioData;

        }

        /// <summary>
        /// Gets the module io data.
        /// </summary>
        /// <param name="vendorId">DAP Hersteller ID.</param>
        /// <param name="deviceId">DAP ID im Geräte-Stammdaten-File.</param>
        /// <param name="moduleIdentNumber">Module Ident Number.</param>
        /// <param name="sourceSubmoduleIdentNumber">Submodule Ident Number.</param>
        /// <param name="orderNumber">Module OrderNumber.</param>
        /// <param name="virtualSubmoduleItemId">VirtualSubmoduleItem with WhichModuleIsUsed-Attribute.</param>
        /// <returns>The <see cref="IoData"/>.</returns>
        public IoData GetModuleIOData(string vendorId, string deviceId, uint moduleIdentNumber, string sourceSubmoduleIdentNumber,
            string orderNumber, string virtualSubmoduleItemId)
        {
            IoData ioData = null;

            var device = GetDevice(vendorId, deviceId);
            var s = sourceSubmoduleIdentNumber;

            // The same prefix stripping and hex parse as the overload above, with the same
            // exceptions.
            if (s.StartsWith("0x") || s.StartsWith("0X"))
            {
                s = s.Remove(0, 2);
            }
            var submoduleIdentNumber = int.Parse(s, NumberStyles.AllowHexSpecifier);

            if (device != null)
            {
                // Returns null when the device is unknown.
                ioData = device.GetModuleIOData(moduleIdentNumber, submoduleIdentNumber, orderNumber, virtualSubmoduleItemId);

            }

            return ioData;
        }

        #endregion

        #region Equatables

        public ICollection<string> LoadedFiles
        {
            get
            {
                // Built from the devices themselves, not the name lists, so devices loaded through
                // LoadFileManually are included.
                return this.devices.Select(d => d.FileName).ToList();
            }
        }

        /// <summary>
        /// Gets the device Id from the order number.
        /// </summary>
        /// <param name="mlfb">
        /// The order number(MLFB/)
        /// </param>
        /// <returns>
        /// Returns the device id or an empty string.
        /// </returns>
        public string GetDeviceId(string mlfb)
        {
            // Returns the id of the first device whose order numbers include the value, or an
            // empty string when none does.
            foreach (var device in GetDevices())
            {
                if (device.OrderNumbers.Contains(mlfb))
                {
                    return device.DeviceId;
                }
            }

            return string.Empty;
        }

        public ChannelError GetChannelError(string vendorId, string deviceId, int errorType, int api)
        {
            // Diagnosis lookups use only the first device with these ids and return null when none
            // matches.
            var device = GetDevice(vendorId, deviceId);
            if (device != null)
            {
                return device.GetChannelError(errorType, api);
            }

            return null;
        }

        public ChannelError GetExtChannelError(string vendorId, string deviceId, int errorType, int extErrorType, int api)
        {
            var device = GetDevice(vendorId, deviceId);
            if (device != null)
            {
                return device.GetExtChannelError(errorType, extErrorType, api);
            }

            return null;
        }

        public ManufacturerSpecificDiagnosis GetManufacturerSpecificDiagnosis(string vendorId, string deviceId, int structureIdentifier)
        {
            var device = GetDevice(vendorId, deviceId);
            if (device != null)
            {
                return device.GetManufacturerSpecificDiagnosis(structureIdentifier);
            }

            return null;
        }
        #endregion

        /// <summary>
        /// Copies all images found in gsdml.
        /// </summary>
        /// <param name="sourceDirectory">The directory with the source images.</param>
        /// <param name="device">The device.</param>
        private void CopyImagesFromGsdmlFile(string sourceDirectory, IGsdmlDevice device)
        {
            // Only the file name is taken from each ImagePath and then looked up in the xml's
            // source folder. Missing sources are skipped and existing targets are kept, with a 50
            // ms pause after each copy.
            foreach (var g in device.GraphicsList)
            {
                if (!string.IsNullOrEmpty(g.Value.ImagePath))
                {
                    var file = new FileInfo(g.Value.ImagePath).Name;
                    var sourcePath = Path.Combine(sourceDirectory, file);
                    var path = Path.Combine(this.dorroroGsdmlDirectory, file);
                    if (File.Exists(sourcePath) && !File.Exists(path))
                    {
                        File.Copy(sourcePath, path, true);
                        Thread.Sleep(50);
                    }
                }
            }
        }
        /// <summary>
        /// CancelAsync only sets a flag that the load never checks. This loop therefore blocks the
        /// caller until the initial load has finished.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                worker.CancelAsync();
                while (worker.IsBusy)
                {
                    System.Threading.Thread.Sleep(10);
                }

                // The handler is detached before disposal so that the worker holds no reference
                // back to this instance.
                worker.DoWork -= GsdmlWorker_DoWork;
                worker.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

    }
}
