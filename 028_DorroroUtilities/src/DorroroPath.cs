using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Velteza.Services.Options;
using Velteza.Services.Xml;

namespace Dorroro.Utilities
{
	/// <summary>
	/// Resolves the per-process application folder and the per-user data folders, and names the
	/// next free record file.
	/// </summary>
	public static class DorroroPath
	{
		public static string DorroroAppPath
		{
			get
			{
				// The application folder is resolved once and cached for the rest of the process.
				bool flag = string.IsNullOrEmpty(storedDorroroPath);
				if (flag)
				{
					// A null entry assembly, as when the code is called from unmanaged code, falls
					// back to a relative test data folder.
					Assembly entryAssembly = Assembly.GetEntryAssembly();
					bool flag2 = entryAssembly != null;
					if (flag2)
					{
						AssemblyName name = entryAssembly.GetName();
						object stringValueOrDefault = GlobalPropertiesService.Instance.GetStringValueOrDefault("Assembly");
						// When the running executable is the one named by the global "Assembly"
						// property, the application folder is the executable's own folder.
						bool flag3 = stringValueOrDefault != null && name.Name.Equals(stringValueOrDefault.ToString(), StringComparison.OrdinalIgnoreCase);
						if (flag3)
						{
							storedDorroroPath = Path.GetDirectoryName(entryAssembly.Location);
						}
						else
						{
							// Otherwise this is the assembly that called this getter, and its
							// parent folder is used.
							Assembly callingAssembly = Assembly.GetCallingAssembly();
							string text = Path.GetDirectoryName(callingAssembly.Location);
							string text2 = text;
							bool flag4 = !string.IsNullOrEmpty(text);
							if (flag4)
							{
								text2 = Directory.GetParent(text).FullName;
								// Steps up one more level when the parent ends with "Libs", so
								// C:\App\Libs\net48 resolves to C:\App.
								bool flag5 = text2.EndsWith("Libs");
								if (flag5)
								{
									text2 = Directory.GetParent(text2).FullName;
								}
							}
							storedDorroroPath = text2;
						}
					}
					else
					{
						storedDorroroPath = ".\\TestData\\";
					}
				}
				return storedDorroroPath;
			}
		}

		/// <summary>
		/// Records, Trace and Logs paths are not created here; the capture paths below create their
		/// folders on each read.
		/// </summary>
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
				string text = Path.Combine(DorroroPath.AppDataSubDirectory, "Captures");
				bool flag = !Directory.Exists(text);
				if (flag)
				{
					Directory.CreateDirectory(text);
				}
				return text;
			}
		}

		public static string DorroroScannerCapturePath
		{
			get
			{
				string text = Path.Combine(DorroroCapturePath, "Scanner");
				bool flag = !Directory.Exists(text);
				if (flag)
				{
					Directory.CreateDirectory(text);
				}
				return text;
			}
		}

		public static string DorroroIoTestCapturePath
		{
			get
			{
				string text = Path.Combine(DorroroCapturePath, "IoTest");
				bool flag = !Directory.Exists(text);
				if (flag)
				{
					Directory.CreateDirectory(text);
				}
				return text;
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
				bool flag = RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
				string result;
				if (flag)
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
			bool flag = !Directory.Exists(DorroroRecordsPath);
			if (flag)
			{
				Directory.CreateDirectory(DorroroRecordsPath);
			}
			string text;
			int i = 0;
			do
			{
				text = Path.Combine(DorroroRecordsPath, "record_" + i.ToString() + ".pcap");
				i++;
			}
			while (File.Exists(text));
			return text;
		}

		private static string storedDorroroPath = string.Empty;
	}
}
