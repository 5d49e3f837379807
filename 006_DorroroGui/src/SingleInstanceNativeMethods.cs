using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

namespace Dorroro.Gui
{
    /// <summary>
    ///     Native Methods to be used in the Single Instance Code.
    /// </summary>
    internal class SingleInstanceNativeMethods
    {
        /// <summary>
        ///     Broadcast Constant to broadcast a messages to all top level windows
        /// </summary>
        internal static IntPtr HwndBroadcast = new IntPtr(0xffff);

        /// <summary>
        ///     Registers a Custom Windows Message to be used to Identify the Second Instance and send the Show Command.
        /// </summary>
        internal static readonly uint WmShowMe = Convert.ToUInt32(RegisterWindowMessage("WM_SHOWME"));

        /// <summary>
        ///     Windows Event for Data transfer.
        /// </summary>
        internal static readonly uint WmCopyData = 0x4A;

        /// <summary>
        ///     Handler for Standard Output for Console Window
        /// </summary>
        public static readonly int STD_OUTPUT_HANDLE = -11;

        /// <summary>
        ///     Code Page for Console Window
        /// </summary>
        public static readonly int MY_CODE_PAGE = 437;

        /// <summary>
        ///     Send in a Custom Message to SiNetPlan. WPF will take care of the WndProc of our Application.
        /// </summary>
        /// <param name="hwnd"> </param>
        /// <param name="msg"> </param>
        /// <param name="wparam"> </param>
        /// <param name="lparam"> </param>
        /// <returns> Returns 1 on Sucess. Does not handle Failure. </returns>
        /// <remarks>
        ///     Disable Warning - https://msdn.microsoft.com/en-us/library/ms182161.aspx  https://msdn.microsoft.com/en-us/library/ms173114.aspx
        /// </remarks>
        [DllImport("user32", EntryPoint = "PostMessage")]
        public static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);

        /// <summary>
        ///     Get a Windows Handle.
        /// </summary>
        /// <param name="nStdHandle"> Type of Handle </param>
        /// <returns> Returns the desired Handle. </returns>
        [DllImport("kernel32.dll", EntryPoint = "GetStdHandle", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        internal static extern IntPtr GetStdHandle(int nStdHandle);

        /// <summary>
        ///     Generates a new Console for Debugging
        /// </summary>
        /// <returns> Returns 1 on Sucess. Does not handle Failure. </returns>
        [DllImport("kernel32.dll", EntryPoint = "AllocConsole", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        internal static extern int AllocConsole();

        /// <summary>
        ///     Find an already existing Window
        /// </summary>
        /// <param name="lpClassName"> </param>
        /// <param name="lpWindowName"> </param>
        /// <returns> Returns a Value not equal to Zero on finding a Match. </returns>
        /// <remarks>
        ///     Disable Warning - https://msdn.microsoft.com/en-us/library/ms182161.aspx  https://msdn.microsoft.com/en-us/library/ms173114.aspx
        /// </remarks>
        [DllImport("user32.dll", SetLastError = true)]
        internal static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        ///     Get the Class Name Information
        /// </summary>
        /// <param name="hWnd"> Pointer to window. </param>
        /// <param name="lpClassName"> StringBuilder instance returned back to Caller. </param>
        /// <param name="nMaxCount"> Length of the String </param>
        /// <returns> Returns a Value not equal to Zero on Sucess. </returns>
        [DllImport("user32.dll")]
        internal static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

        /// <summary>
        ///     Communicate with a Windows Handle.
        /// </summary>
        /// <param name="hWnd"> Window Handle </param>
        /// <param name="Msg"> Type of Message to Send </param>
        /// <param name="wParam"> Window Message Parameter </param>
        /// <param name="lParam"> Window Message Long Parameter </param>
        /// <returns> Returns a Long Value. Value depends on Message Sent. </returns>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        ///     Register a new Windows Message which can be then sent to any window which has Subscribed.
        ///     i.e. We Register "WM_SHOWME" and our Application will tell Windows to message Process if we ask for it.
        /// </summary>
        /// <param name="message"> String format of Windows Message </param>
        /// <returns> Return a Value not equal to Zero </returns>
        [DllImport("user32")]
        internal static extern int RegisterWindowMessage(string message);

        /// <summary>
        ///     Used to set filter to allow communicate from lower integration level process to this UIPI process.
        /// </summary>
        /// <param name="hWnd"> Window Message Receiver. </param>
        /// <param name="msg"> Type of Message we are Allowing </param>
        /// <param name="action"> Action you want it to take </param>
        /// <param name="changeInfo"> Copy Data Structure </param>
        /// <returns> If its Succesfull or not .. Check for Failure Case - Returns false </returns>
        [DllImport("user32.dll", SetLastError = true)]
        internal static extern bool ChangeWindowMessageFilterEx(IntPtr hWnd, UInt32 msg, ChangeWindowMessageFilterExAction action, ref ChangeFilterStruct changeInfo);

        /// <summary>
        ///     Sends a String to the Main WPF Application using WM_COPYDATA Windows Message.
        /// </summary>
        /// <param name="sinetplanPtr"> Target Application </param>
        /// <param name="data"> String to be Sent </param>
        public static void SendStringToMainApp(IntPtr sinetplanPtr, string data)
        {
            // Both pointers start as zero so the finally block frees only memory that was actually
            // allocated.
            var cdsPtr = IntPtr.Zero;
            var dataPtr = IntPtr.Zero;
            try
            {
                CopyDataStruct cds;
                cds.dwData = new IntPtr(2);
                // Counts the terminating null that StringToHGlobalAnsi appends, e.g. "abc" gives
                // 4.
                cds.cbData = Encoding.Default.GetByteCount(data) + 1;
                // ANSI conversion may give more than one byte per character on double-byte code
                // pages, so the count above uses the ANSI byte count.
                dataPtr = Marshal.StringToHGlobalAnsi(data);
                cds.lpData = dataPtr;
                // WM_COPYDATA takes a pointer in lParam, so the struct is copied into unmanaged
                // memory first.
                cdsPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(cds));
                Marshal.StructureToPtr(cds, cdsPtr, false);
                // SendMessage returns only after the receiver has handled WM_COPYDATA. That is why
                // the buffers can be freed right afterwards.
                SendMessage(sinetplanPtr, WmCopyData, IntPtr.Zero, cdsPtr);
            }
            catch (Exception)
            {
            }
            finally
            {
                // Each buffer is released with the allocator that created it: CoTaskMem for the
                // struct, HGlobal for the string.
                if (cdsPtr != IntPtr.Zero)
                    Marshal.FreeCoTaskMem(cdsPtr);
                if (dataPtr != IntPtr.Zero)
                    Marshal.FreeHGlobal(dataPtr);
            }
        }

        /// <summary>
        ///     Get Main Window Title by Process Name.
        /// </summary>
        /// <param name="processName"> </param>
        /// <returns> </returns>
        public static string GetMainWindowTitle(string processName)
        {
            // Only processes with a non-empty main window title are considered. If several match,
            // the last one wins. If none match, the result is an empty string.
            Process[] allProc = System.Diagnostics.Process.GetProcesses();
            string wintitle = string.Empty;
            foreach (Process p in allProc)
            {
                if (!string.IsNullOrEmpty(p.MainWindowTitle))
                {
                    // ProcessName has no ".exe" extension and is compared case-sensitively.
                    if (p.ProcessName.Equals(processName))
                    {
                        wintitle = p.MainWindowTitle;
                    }
                }
            }
            return wintitle;
        }

        /// <summary>
        ///     Trigger to Send Message to First Instance to Awake to User by displaying Main Window.
        /// </summary>
        /// <param name="sinetplanPtr"> Instance of Process </param>
        public static void ShowMainApp(IntPtr sinetplanPtr)
        {
            // WmShowMe is registered by name, so every process that registers "WM_SHOWME" gets the
            // same id. SendMessage blocks until the target window has handled it.
            SendMessage(sinetplanPtr, WmShowMe, IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>
        ///     Action Reference to be Taken on Message Filter
        /// </summary>
        public enum ChangeWindowMessageFilterExAction : uint
        {
            /// <summary>
            /// These values must match the native constants expected by
            /// ChangeWindowMessageFilterEx.
            /// </summary>
            Reset = 0U,
            Allow = 1U,
            DisAllow = 2U
        }

        /// <summary>
        ///     Filter Info on Action being performed
        /// </summary>
        public enum MessageFilterInfo : uint
        {
            /// <summary>
            /// These values mirror the info codes the native call writes back into
            /// ChangeFilterStruct.
            /// </summary>
            None = 0U,
            AlreadyAllowed = 1U,
            AlreadyDisAllowed = 2U,
            AllowedHigher = 3U
        }

        /// <summary>
        ///     CopyData Struct
        /// </summary>
        public struct CopyDataStruct : IDisposable
        {
            /// <summary>
            /// Field order and types must match the native COPYDATASTRUCT layout, because this
            /// struct is marshalled as-is.
            /// </summary>
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;

            public void Dispose()
            {
            }
        }

        /// <summary>
        ///     Change Filter Struct
        /// </summary>
        public struct ChangeFilterStruct
        {
            /// <summary>
            /// Must be set to the struct's size before the native call.
            /// </summary>
            public uint size;
            public MessageFilterInfo info;
        }
    }
}
