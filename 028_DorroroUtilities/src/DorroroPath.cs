/*
 * Resolves the application folder once and derives every data, log, record and capture folder from
 * it or from the per-user application data folder. DorroroAppPath caches its result in
 * storedDorroroPath, so later calls return the first answer. AppDataSubDirectory picks the root by
 * platform. The capture properties create their folder on every read, and GetNextRecordPath
 * creates the records folder before probing for an unused file name.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Velteza.Services.Options;
using Velteza.Services.Xml;

namespace Dorroro.Utilities
{
	public static class DorroroPath
	{
		public static string DorroroAppPath
		{
			get
			{
				// An empty string marks the path as not yet resolved, so resolution runs at most
				// once after a non-empty result.
				if (string.IsNullOrEmpty(storedDorroroPath))
				{
					Assembly entryAssembly = Assembly.GetEntryAssembly();
					if (entryAssembly != null)
					{
						AssemblyName name = entryAssembly.GetName();
						// The entry assembly's own folder is used only when its name matches the
						// global "Assembly" property, ignoring case.
						object assemblyProperty = GlobalPropertiesService.Instance.GetStringValueOrDefault("Assembly");
						if (assemblyProperty != null && name.Name.Equals(assemblyProperty.ToString(), StringComparison.OrdinalIgnoreCase))
						{
							storedDorroroPath = Path.GetDirectoryName(entryAssembly.Location);
						}
						else
						{
							// Otherwise the folder is derived from the assembly whose code called
							// this getter.
							Assembly callingAssembly = Assembly.GetCallingAssembly();
							string callingFolder = Path.GetDirectoryName(callingAssembly.Location);
							string appFolder = callingFolder;
							if (!string.IsNullOrEmpty(callingFolder))
							{
								// Example: a calling folder of C:\App\Libs\net48 goes up to
								// C:\App\Libs, and because that ends with "Libs" it goes up again
								// to C:\App.
								appFolder = Directory.GetParent(callingFolder).FullName;
								if (appFolder.EndsWith("Libs"))
								{
									appFolder = Directory.GetParent(appFolder).FullName;
								}
							}
							storedDorroroPath = appFolder;
						}
					}
					else
					{
						// With no entry assembly the path falls back to a relative test-data
						// folder.
						storedDorroroPath = ".\\TestData\\";
					}
				}
				return storedDorroroPath;
			}
		}

		public static string DorroroRecordsPath
		{
			get
			{
				return Path.Combine(DorroroPath.AppDataSubDirectory, "Records");
			}
		}

		public static string DorroroTracePath
		{
			get
			{
				return Path.Combine(DorroroPath.AppDataSubDirectory, "Trace");
			}
		}

		public static string DorroroLogsPath
		{
			get
			{
				return Path.Combine(DorroroPath.AppDataSubDirectory, "Logs");
			}
		}

		public static string DorroroCapturePath
		{
			get
			{
				string path = Path.Combine(DorroroPath.AppDataSubDirectory, "Captures");
				// Both capture subfolders build on this property, so reading either one also
				// creates Captures.
				if (!Directory.Exists(path))
				{
					Directory.CreateDirectory(path);
				}
				return path;
			}
		}

		public static string DorroroScannerCapturePath
		{
			get
			{
				string path = Path.Combine(DorroroCapturePath, "Scanner");
				if (!Directory.Exists(path))
				{
					Directory.CreateDirectory(path);
				}
				return path;
			}
		}

		public static string DorroroIoTestCapturePath
		{
			get
			{
				string path = Path.Combine(DorroroCapturePath, "IoTest");
				if (!Directory.Exists(path))
				{
					Directory.CreateDirectory(path);
				}
				return path;
			}
		}

		public static string AppDataDirectory
		{
			get
			{
				return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			}
		}

		public static string AppDataSubDirectory
		{
			get
			{
				string result;
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
				{
					// On Windows this is %AppData%\DORRORO. Elsewhere it is <app>\Logs, so
					// DorroroLogsPath there becomes <app>\Logs\Logs.
					result = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DORRORO");
				}
				else
				{
					result = Path.Combine(DorroroPath.DorroroAppPath, "Logs");
				}
				return result;
			}
		}

		///<Summary>
		/// Provide next available record path for saving record file.
		///</Summary>
		///<returns>The path to record file.</returns>
		public static string GetNextRecordPath()
		{
			// The probe finds the lowest free number; if record_0.pcap and record_1.pcap exist,
			// record_2.pcap is returned.
			if (!Directory.Exists(DorroroRecordsPath))
			{
				Directory.CreateDirectory(DorroroRecordsPath);
			}
			string recordPath;
			int i = 0;
			do
			{
				// The file is not created, so two calls made before anything is written return the
				// same path.
				recordPath = Path.Combine(DorroroRecordsPath, "record_" + i.ToString() + ".pcap");
				i++;
			}
			while (File.Exists(recordPath));
			return recordPath;
		}

		private static string storedDorroroPath = string.Empty;
	}
}
