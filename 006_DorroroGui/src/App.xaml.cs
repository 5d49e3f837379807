/*
 * Starts the WPF application from its own entry point and, on startup, records global properties,
 * forces English culture on all threads, then runs the Prism bootstrapper only if the executable
 * path has no '#'. If the path check fails, or a WinpcapStoppedException is thrown during startup,
 * an error dialog is shown and the app shuts down once the user answers OK. A separate helper
 * allocates a console and sends Console output to it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows;
using Microsoft.Win32.SafeHandles;
using Prism.Unity;
using Dorroro.Core;
using Dorroro.Gui.Common.Services;
using Dorroro.Utilities;
using Velteza.Domain.Exceptions;
using Velteza.Services.Options;
using Velteza.UI.Common.Services;

namespace Dorroro.Gui
{
    /// <summary>
    ///     Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        /// <summary>
        /// WPF needs a single-threaded apartment UI thread; InitializeComponent loads the XAML
        /// resources before Run starts the dispatcher, which raises OnStartup.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            App app = new App();
            app.InitializeComponent();
            app.Run();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            try
            {
                // Captured before SetDefaultCulture runs; moving it later would store "en" instead
                // of the user's culture.
                GlobalPropertiesService.Instance.Properties["SystemCulture"] = CultureInfo.CurrentCulture;
                GlobalPropertiesService.Instance.Properties["Options"] = "DORRORO";
                GlobalPropertiesService.Instance.Properties["Assembly"] = "DORRORO";
                SetDefaultCulture(CultureInfo.GetCultureInfo("en"));

                IMessageBoxService messageService = new MessageBoxService();

                // When the dialog result is anything other than OK, Shutdown is not called from
                // this branch.
                if (PerformPathCheck())
                {
                    var bootstrapper = new Bootstrapper();
                    bootstrapper.Run();
                }
                else if (messageService.ShowError(
                             "Wrong Path",
                             "File path to \"Dorroro.Gui.exe\" should not contain \"#\". Current path is: \n" +
                             DorroroPath.DorroroAppPath) == MessageBoxResult.OK)
                    Shutdown();
            }
            catch (WinpcapStoppedException)
            {
                // Reached from anywhere in the try block, including bootstrapper.Run.
                IMessageBoxService messageService = new MessageBoxService();
                var stringBuilder = new StringBuilder();
                stringBuilder.AppendLine("Dorroro has no access to the network because of the following reasons: ");
                stringBuilder.AppendLine("1) You have not installed any network adapter. You can check network adapters.");
                stringBuilder.Append("2) The WinPcap/nPcap driver is probably stopped. ");
                stringBuilder.Append("You can either reinstall WinPcap/nPcap and turn on the option ");
                stringBuilder.Append("\"Automatically start the WinPcap/nPcap driver at boot time\", ");
                stringBuilder.Append("or you can start Dorroro with Administrator privileges.");

                if (messageService.ShowError("Network Access", stringBuilder.ToString()) == MessageBoxResult.OK)
                    Shutdown();
            }
        }

        private bool PerformPathCheck()
        {
            // For example, a path like C:\Apps#1\Dorroro.Gui.exe fails this check.
            return !DorroroPath.DorroroAppPath.Contains("#");
        }

        private static void SetDefaultCulture(CultureInfo culture)
        {
            // Sets formatting and resource culture for the current thread and as the default for
            // threads created later.
            CultureInfo.CurrentCulture = culture;
            CultureInfo.CurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
        }

        private static void CreateConsoleWindow()
        {
            SingleInstanceNativeMethods.AllocConsole();
            IntPtr stdHandle = SingleInstanceNativeMethods.GetStdHandle(SingleInstanceNativeMethods.STD_OUTPUT_HANDLE);
            // ownsHandle is true, so disposing the stream also closes the console output handle.
            var safeFileHandle = new SafeFileHandle(stdHandle, true);
            var fileStream = new FileStream(safeFileHandle, FileAccess.Write);
            Encoding encoding = Encoding.GetEncoding(SingleInstanceNativeMethods.MY_CODE_PAGE);
            // AutoFlush makes each write appear in the console at once.
            Console.SetOut(new StreamWriter(fileStream, encoding) { AutoFlush = true });
            Console.Title = "DORRORO API";
        }
    }
}
