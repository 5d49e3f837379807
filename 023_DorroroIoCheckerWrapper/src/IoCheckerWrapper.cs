/*
 * Starts a separate server process, connects to it over a WCF duplex named-pipe channel, forwards
 * init, stop, write and update calls to it, and passes its callbacks on to delegates registered by
 * the caller. WrapIOCheckerInit and RestartCallback both go through WrapIOCheckerReInit. It stops
 * any running server, launches a new one on a background task and blocks in ConnectionLoop until
 * CheckConnection succeeds or ConnectionTimeout passes, then calls the server's init. When the
 * server process exits, its task clears processor, channelFactory and serverProcess, archives the
 * pciox log files and raises ErrorCallback for abnormal exit codes. ErrorCallback also shuts the
 * server down. The fields processor, serverProcess and hasError are read and written from several
 * threads.
 */
using Dorroro.Domain;
using Dorroro.Domain.Interfaces;
using Dorroro.IoCheckerWrapper.Shared;
using Dorroro.Utilities;
using Velteza.Services.Log;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ModulesInterop;

namespace Dorroro.IoCheckerWrapper
{
    /// <summary>
    /// Contract that callers use to drive the server. The register methods store one delegate each,
    /// and the server's callbacks are passed on to them.
    /// </summary>
    public interface IIoCheckerWrapper
    {
        void SetConnectionTimeout(int timeout);
        void WrapIOCheckerInit(string iniPath, string sectionName, IIoCheckerProcessingData ioCheckerProcessingData);
        void WrapIOCheckerStop();
        Task WrapWriteIOData(List<WriteIoInfo> writeIoInfos);
        Task WrapUpdateData(UpdateData updateData);

        void WrapRegisterAlarmCallback(AlarmDelegate alarmCallback);
        void WrapRegisterArCallback(ArDelegate alarmCallback);
        void WrapRegisterReadRecordCallback(ReadRecordDelegate readRecordCallback);
        void WrapRegisterReadIODataCallback(ReadIODataDelegate readIODataCallback);
        void WrapRegisterInitCallback(InitDelegate initCallback);
        void WrapRegisterInfoCallback(InfoDelegate infoCallback);
        void WrapRegisterErrorCallback(ErrorDelegate errorCallback);
        void WrapRegisterDiffBlockInfoCallback(DiffBlockInfoDelegate diffBlockInfoCallback);
    }

    /// <summary>
    /// Implements the callback contract so that it can be handed to the DuplexChannelFactory as the
    /// callback instance, which means calls from the server arrive at the public callback methods
    /// below.
    /// </summary>
    public class IoCheckerWrapper : IIoCheckerWrapper, IPCIOXControllerCallBackContract, IDisposable
    {
        string pathToPCIOXControllerServer = Path.Combine(DorroroPath.DorroroAppPath, @"Libs\Dorroro.IoCheckerWrapper.PCIOXServer.dll");
        /// <summary>
        /// Set inside StartServer's task and set to null by OnServerProcessExited. GraceFullExit
        /// waits for it to become null.
        /// </summary>
        Process serverProcess;
        DuplexChannelFactory<IPCIOXControllerContract> channelFactory;
        /// <summary>
        /// Null until ConnectionLoop creates a channel and null again after the server exits. The
        /// Wrap methods check it before use.
        /// </summary>
        private IPCIOXControllerContract processor;
        /// <summary>
        /// Measures how long connecting has taken against ConnectionTimeout. Because
        /// ConnectToServer only starts it when it is stopped, time keeps adding up over restarts
        /// until OnConnected or WrapIOCheckerInit resets it.
        /// </summary>
        Stopwatch connectToWCFServerStopwatch = new Stopwatch();
        Stopwatch connectToARStopwatch = new Stopwatch();
        /// <summary>
        /// Restart budget for RestartCallback, counted in restartCount. Only WrapIOCheckerInit sets
        /// the count back to zero.
        /// </summary>
        const int MAX_RESTART_COUNT = 10;
        int restartCount = 0;
        /// <summary>
        /// Cleared at the start of each server launch and set by ErrorCallback. While it is set,
        /// ConnectionLoop stops retrying and does not subscribe.
        /// </summary>
        bool hasError = false;   //ugly hack to distinguish normal exit of  program

        private const string PCIOX_ARCHIVATION_LOGGER = "PCIOX_Archivation";
        /// <summary>
        /// Last init parameters, kept so that RestartCallback can relaunch with the same values.
        /// </summary>
        private string macAddress;
        private string iniPath;
        private string sectionName;
        private string controllerIp;
        private string controllerMask;

        /// <summary>
        /// Used both as the server's command-line argument and as the channel endpoint, so both
        /// sides use the same pipe address.
        /// </summary>
        public string EndPointAddress { get; set; }

        public int ConnectionTimeout { get; private set; }

        #region CtorProperties
        /// <summary>
        /// Its IsAREstablished flag decides whether writes and updates reach the server.
        /// </summary>
        readonly IIoCheckerStateManager stateManager;
        #endregion

        #region ExternCallbacks
        /// <summary>
        /// Each register method replaces the previous delegate. A null delegate means that callback
        /// is dropped.
        /// </summary>
        private ArDelegate externArCallback;
        private AlarmDelegate externAlarmCallback;
        private ReadRecordDelegate externReadRecordCallback;
        private ReadIODataDelegate externReadIODataCallback;
        private InitDelegate externInitCallback;
        private InfoDelegate externInfoDelCallback;
        private ErrorDelegate externErrorCallback;
        private DiffBlockInfoDelegate externDiffBlockInfoCallback;
        #endregion

        #region Ctor

        public IoCheckerWrapper(IIoCheckerStateManager stateManager)
        {
            this.stateManager = stateManager;
            // Default timeout of 40000 ms, which is 40 seconds.
            ConnectionTimeout = 40000;
        }

        #endregion

        #region Wrapper
        public void SetConnectionTimeout(int timeout)
        {
            ConnectionTimeout = timeout;
        }

        /// <summary>
        /// Asks the server to stop if a channel exists, then shuts the process down, killing it if
        /// it has not exited within about 200 ms.
        /// </summary>
        public void WrapIOCheckerStop()
        {
            processor?.WrapIOCheckerStop();
            GraceFullExit(PCIOXServerExitCodes.Normal);
        }

        /// <summary>
        /// Resets the restart budget and both stopwatches so that a fresh init gets the full
        /// timeout and all restarts.
        /// </summary>
        public void WrapIOCheckerInit(string iniPath, string sectionName, IIoCheckerProcessingData ioCheckerProcessingData)
        {
            restartCount = 0;
            connectToARStopwatch.Reset();
            connectToWCFServerStopwatch.Reset();
                WrapIOCheckerReInit(ioCheckerProcessingData.MacAddress, iniPath,
                            sectionName, ioCheckerProcessingData.IpAddress, ioCheckerProcessingData.Mask, ioCheckerProcessingData.PcioxEndpointAddress);
        }

        /// <summary>
        /// Does nothing when there is no channel or no AR. The returned task then completes without
        /// writing anything.
        /// </summary>
        public async Task WrapWriteIOData(List<WriteIoInfo> writeIoInfos)
        {
            if (processor != null && stateManager.IsAREstablished)
            {
                await processor.WrapWriteIOData(writeIoInfos);
            }
        }

        public async Task WrapUpdateData(UpdateData updateData)
        {
            if (processor != null && stateManager.IsAREstablished)
            {
                await processor.WrapUpdateData(updateData);
            }
        }

        public void WrapRegisterAlarmCallback(AlarmDelegate alarmCallback)
        {
            externAlarmCallback = alarmCallback;

        }
        public void WrapRegisterArCallback(ArDelegate arCallback)
        {
            externArCallback = arCallback;
        }

        public void WrapRegisterReadRecordCallback(ReadRecordDelegate readRecordCallback)
        {
            externReadRecordCallback = readRecordCallback;
        }

        public void WrapRegisterReadIODataCallback(ReadIODataDelegate readIODataCallback)
        {
            externReadIODataCallback = readIODataCallback;
        }

        public void WrapRegisterInitCallback(InitDelegate initCallback)
        {
            externInitCallback = initCallback;
        }

        public void WrapRegisterInfoCallback(InfoDelegate infoCallback)
        {
            externInfoDelCallback = infoCallback;
        }

        public void WrapRegisterErrorCallback(ErrorDelegate errorCallback)
        {
            externErrorCallback = errorCallback;
        }

        public void WrapRegisterDiffBlockInfoCallback(DiffBlockInfoDelegate diffBlockInfoCallback)
        {
            externDiffBlockInfoCallback = diffBlockInfoCallback;
        }

        #endregion

        /// <summary>
        /// Any exception during restart is caught here, so a failed relaunch does not reach the
        /// caller of WrapIOCheckerInit or RestartCallback.
        /// </summary>
        private void WrapIOCheckerReInit(string macAddress, string iniPath, string sectionName, string controllerIp, string controllerMask, string endpointAddress)
        {
            try
            {
                this.macAddress = macAddress;
                this.iniPath = iniPath;
                this.sectionName = sectionName;
                this.controllerIp = controllerIp;
                this.controllerMask = controllerMask;
                this.EndPointAddress = endpointAddress;
                // Unknown is one of the two exit codes that OnServerProcessExited does not report
                // as an error.
                GraceFullExit(PCIOXServerExitCodes.Unknown);

                // Blocks until ConnectionLoop connects, times out or sees hasError. The init call
                // after it runs only once this returns.
                StartServer();
                WfcCall(()=> { processor.WrapIOCheckerInit(macAddress, iniPath, sectionName, controllerIp, controllerMask); });
            }
            catch (Exception)
            {
            }
        }
        #region PCIOX EVENTS
        public void AlarmCallback(AlarmInfo alarmInfo)
        {
            externAlarmCallback?.Invoke(alarmInfo);
        }

        /// <summary>
        /// An AR report resets the AR stopwatch.
        /// </summary>
        public void ArCallback(ArInfo ar)
        {
            connectToARStopwatch.Reset();
            externArCallback?.Invoke(ar);
        }

        public void ReadRecordCallback(int moduleNr, int recordIndex, byte[] receivedRecord)
        {
            externReadRecordCallback?.Invoke(moduleNr, recordIndex, receivedRecord);
        }

        public void ReadIODataCallback(int moduleNr, int submoduleNr, byte[] receivedData, int ioxs)
        {
            externReadIODataCallback?.Invoke(moduleNr, submoduleNr, receivedData, ioxs);
        }

        /// <summary>
        /// The bool parameter is forwarded as the init result, despite its name.
        /// </summary>
        public void InitCallback(bool InitDelegate)
        {
            externInitCallback?.Invoke(InitDelegate);
        }

        public void InfoCallback(string message)
        {
            externInfoDelCallback?.Invoke(message);
        }

        /// <summary>
        /// The external delegate is notified first. hasError is then set so that ConnectionLoop
        /// stops, and the server is shut down. When this is called from OnServerProcessExited, both
        /// references are already null, so GraceFullExit does nothing.
        /// </summary>
        public void ErrorCallback(PCIOXServerExitCodes exitCode)
        {
            externErrorCallback?.Invoke(exitCode);
            hasError = true; //ugly hack to distingish normal exit of the program
            GraceFullExit(exitCode);
        }

        public void DiffBlockCallback(DiffBlockInfo alarmInfo)
        {
            externDiffBlockInfoCallback?.Invoke(alarmInfo);
        }

        /// <summary>
        /// Example: calls one to nine relaunch the server. The tenth call makes restartCount 10, so
        /// MaxRetryCount is reported instead.
        /// </summary>
        public void RestartCallback()
        {
            restartCount++;
            if(restartCount >= MAX_RESTART_COUNT)
            {
               ErrorCallback(PCIOXServerExitCodes.MaxRetryCount);
               return;
            }
            WrapIOCheckerReInit(macAddress, iniPath, sectionName, controllerIp, controllerMask, EndPointAddress);
        }

        /// <summary>
        /// Receiving the call is all that is needed, so the body does nothing.
        /// </summary>
        public void PingCallback()
        {
        
        }
        #endregion

        public void StartServer()
        {
            // The task blocks in WaitForExit for the whole life of the server and then runs the
            // exit handling on that same thread, while the caller continues into ConnectToServer.
            Task.Factory.StartNew(() =>
            {
                hasError = false;
                // No window and no redirection. The working directory is the Libs folder, which is
                // where ArchivePCIOXLoggs later looks for pciox log files.
                var startInfo = new ProcessStartInfo()
                {
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    ErrorDialog = false,
                    RedirectStandardError = false,
                    RedirectStandardInput = false,
                    RedirectStandardOutput = false,
                    WorkingDirectory = Path.GetDirectoryName(pathToPCIOXControllerServer),
                    FileName = pathToPCIOXControllerServer,
                    Arguments = this.EndPointAddress
                };

                serverProcess = new Process();
                serverProcess.StartInfo = startInfo;
                serverProcess.Start();
                serverProcess.WaitForExit();
                OnServerProcessExited(this, new EventArgs());
            });
            ConnectToServer();
        }

        //PRIVATE METHODS
        private void KillServer()
        {
            if (serverProcess != null && !serverProcess.HasExited)
            {
                serverProcess.Kill();
                Thread.Sleep(100); // Give some time to clean up the pciox file
            }
        }

        /// <summary>
        /// Sends Exit on a background task and then spins until OnServerProcessExited sets
        /// serverProcess to null. Example: if the server exits after 50 ms, the loop ends and logs
        /// 50 ms. If more than 200 ms pass, the process is killed and the method returns without
        /// waiting for the reference to clear.
        /// </summary>
        private void GraceFullExit(PCIOXServerExitCodes exitCode)
        {
            Stopwatch w = new Stopwatch();
            w.Start();
            if (processor != null || serverProcess != null)
            {
                Task.Factory.StartNew(() => {
                    try
                    {
                        // processor can be null when only the process exists. The resulting
                        // exception is ignored.
                        processor.Exit(exitCode);
                    }
                    catch (Exception) { }
                 });
                
                while (serverProcess != null)
                {
                    if (w.ElapsedMilliseconds > 200)
                    {
                        KillServer();
                        w.Stop();
                        Console.WriteLine("Gracefull exited failed in " + w.ElapsedMilliseconds + "ms" + " Proccess has been killed");

                        Thread.Sleep(100); // Give some time to clean up the pciox file
                        return;
                    }
                }
                w.Stop();
                Console.WriteLine("Gracefull exited called as " + exitCode.ToString() + "in "
                    + w.ElapsedMilliseconds + "ms");
            }
        }

        /// <summary>
        /// Runs on StartServer's task after WaitForExit. Clearing the references turns the Wrap
        /// methods into no-ops and ends the wait in GraceFullExit. ExitCode is read before the
        /// process reference is dropped.
        /// </summary>
        private void OnServerProcessExited(object sender, EventArgs e)
        {
            this.processor = null;
            this.channelFactory = null;
            int exitCode = this.serverProcess.ExitCode;
            this.serverProcess = null;

            // Archiving runs on its own task and can raise ErrorCallback by itself.
            Task.Factory.StartNew(ArchivePCIOXLoggs);
            PCIOXServerExitCodes serverExitCode = (PCIOXServerExitCodes)exitCode;
            if (serverExitCode != PCIOXServerExitCodes.Normal && serverExitCode != PCIOXServerExitCodes.Unknown)
            {
                // Any abnormal code that compares below NullArgs is reported as
                // UnknwonApplicationCoreError. Codes at or above NullArgs pass through unchanged.
                if(serverExitCode < PCIOXServerExitCodes.NullArgs)
                {
                    serverExitCode = PCIOXServerExitCodes.UnknwonApplicationCoreError;
                }
                ErrorCallback(serverExitCode);
            }
        }

        //WCF methods
        private void ConnectToServer()
        {
            // A ReceiveTimeout of 1000 minutes, about 16.7 hours, is how long the channel may go
            // without an incoming message before WCF faults it.
            TimeSpan timeOuts = TimeSpan.FromMinutes(1000.0);

            // MaxArrayLength 32767 limits the arrays that can be read from one message, while
            // message size and string length are allowed up to Int32.MaxValue.
            NetNamedPipeBinding binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None)
            {
                ReceiveTimeout = timeOuts,
                MaxReceivedMessageSize = Int32.MaxValue,
                ReaderQuotas = new System.Xml.XmlDictionaryReaderQuotas()
                {
                    MaxArrayLength = 32767,
                    MaxStringContentLength = Int32.MaxValue,
                    MaxBytesPerRead = Int32.MaxValue
                }
            };
            // Passing this makes the object the target of the server's callbacks on every channel
            // the factory creates.
            channelFactory = new DuplexChannelFactory<IPCIOXControllerContract>(this, binding, new EndpointAddress(EndPointAddress));
            if (!connectToWCFServerStopwatch.IsRunning)
            {
                connectToWCFServerStopwatch.Start();
            }

            if (!connectToARStopwatch.IsRunning)
            {
                connectToARStopwatch.Start();
            }

            ConnectionLoop();
        }

        /// <summary>
        /// Marks the loop as non-user code, so Just My Code debugging steps over it, including the
        /// connection failures it expects.
        /// </summary>
        [DebuggerNonUserCode]
        private void ConnectionLoop()
        {
            bool connected = false;
            do
            {
                try
                {
                    // Waits MAX_RESTART_COUNT milliseconds, which is 10 ms, between attempts.
                    Thread.Sleep(MAX_RESTART_COUNT);
                    // After the timeout, ErrorCallback sets hasError and shuts the server down
                    // before this returns.
                    if (connectToWCFServerStopwatch.ElapsedMilliseconds > ConnectionTimeout)
                    {
                        ErrorCallback(PCIOXServerExitCodes.TimeoutInITOfIoChecker);
                        return;
                    }

                    // Makes a new channel for each attempt. CheckConnection throws while the
                    // server is not listening yet; the exception is caught and the loop retries.
                    this.processor = channelFactory.CreateChannel();
                    connected = processor.CheckConnection();
                }
                catch (Exception)
                {
                }
            } while (!connected && !hasError);

            // hasError is checked again so that an error raised during connecting prevents
            // subscribing.
            if (connected && !hasError)
            {
                OnConnected();
            }
        }

        //CONNECTED CODE
        private void OnConnected()
        {
            // Subscribing is what makes the server's callbacks start arriving. Resetting the
            // stopwatch gives the next connection attempt a full timeout.
            this.processor.SubscribeToEvents();
            this.connectToWCFServerStopwatch.Reset();
        }

        #region Archive Logging

        /// <summary>
        /// Joins every pciox*.log file in Libs, each with a header, writes the result to the
        /// archive logger and raises ParamError if a specific marker text appears.
        /// </summary>
        private void ArchivePCIOXLoggs()
        {
            int exitCode = 0;
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            StringBuilder stringBuilder = new StringBuilder();

            // The name test is case-sensitive. The files are read in full every time and are not
            // deleted.
            foreach (var file in Directory.GetFiles(DorroroPath.DorroroAppPath + "\\Libs\\").Where(x => Path.GetFileName(x)
                 .StartsWith("pciox") && x.EndsWith(".log")).ToList())
            {

                stringBuilder.AppendLine(Environment.NewLine);
                stringBuilder.AppendLine("Logs from file " + file);
                stringBuilder.AppendLine(Environment.NewLine);
                stringBuilder.Append(File.ReadAllText(file));
            }
            string logs = stringBuilder.ToString();
            if (logs.Contains("cm_cl_rpc_connect_done: pnio_status(0xdb810208)"))
            {
                exitCode = (int)PCIOXServerExitCodes.ParamError;
            }
            Logger.Info(logs, PCIOX_ARCHIVATION_LOGGER);
            stopwatch.Stop();

            if (exitCode != (int)PCIOXServerExitCodes.Normal)
            {
                // Runs on the archive task's thread, separate from the thread that handled the
                // exit.
                ErrorCallback((PCIOXServerExitCodes)exitCode); //Raise error callback when this exit code is received
            }
        }

        #endregion

        /// <summary>
        /// Runs the action and discards any exception it throws.
        /// </summary>
        private void WfcCall(Action action)
        {
            try
            {
                action();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Disposes only the references that are still set. After the server has exited they are
        /// null. It does not call GraceFullExit.
        /// </summary>
        public void Dispose()
        {
            this.serverProcess?.Dispose();
            ((IDisposable)this.channelFactory)?.Dispose();
            this.processor?.Dispose();
        }
    }
}
