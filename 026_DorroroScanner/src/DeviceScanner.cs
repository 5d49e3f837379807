/*
 * Runs a device scan as a small state machine that sends three implicit read requests in sequence
 * through the processor manager. Start resets the state and calls ScanControl. Each step sets the
 * following state before it sends its request, and each response callback calls ScanControl again.
 * The next request therefore goes out only after the previous response arrives. After the third
 * response, the FormatTelegram step sets the finished flag and rewinds to the first state without
 * sending anything.
 */
using System;
using Dorroro.Scanner.DataStructures;
using Dorroro.Scanner.Interfaces;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner
{
    public class DeviceScanner
    {
        private readonly IProcessorManager processorManager;
        /// <summary>
        /// Holds the step that the next ScanControl call will run, not the step whose response is
        /// pending.
        /// </summary>
        private ScannerState scannerState;

        public DeviceScanner(IScannerDevice device, IProcessorManager processorManager)
        {
            Device = device;
            this.processorManager = processorManager;
        }

        public IScannerDevice Device { get; private set; }

        /// <summary>
        /// This is cleared by Start and set only by the fourth ScanControl call after it, once all
        /// three responses have arrived.
        /// </summary>
        public bool IsScanFinished { get; private set; }

        public void Start()
        {
            scannerState = ScannerState.ReadPdReal;
            IsScanFinished = false;
            ScanControl();
        }

        public void ScanControl()
        {
            // Each case advances the state before sending its request, so a callback that runs
            // inside SendReadImplicitRequest still sees the next step.
            switch (scannerState)
            {
                case ScannerState.ReadPdReal:
                    scannerState = ScannerState.ReadIm0;
                    ReadPdRealData();
                    break;
                case ScannerState.ReadIm0:
                    scannerState = ScannerState.ReadModules;
                    ReadIm0Records();
                    break;
                case ScannerState.ReadModules:
                    scannerState = ScannerState.FormatTelegram;
                    ReadModules();
                    break;
                case ScannerState.FormatTelegram:
                    scannerState = ScannerState.ReadPdReal;
                    IsScanFinished = true;
                    break;
                case ScannerState.Waiting:
                    break;
                // An unrecognised state rewinds to the first step without sending a request, so
                // the scan stalls until ScanControl is called again.
                default:
                    scannerState = ScannerState.ReadPdReal;
                    break;
            }
        }

        private void ReadPdRealData()
        {
            FrameCallback callback = PdRealDataCallback;
            // The three reads pass the same arguments except for the record number and the
            // callback.
            RecordParameters parameters = new RecordParameters(Device, 0, 0, 1, 0xF841, String.Empty, callback, 0x54, false, true, false, "");

            processorManager.ReadImplicit.SendReadImplicitRequest(parameters);
        }

        private void PdRealDataCallback(ScannerResponse scannerResponse)
        {
            ScanControl();
        }

        private void ReadIm0Records()
        {
            // Im0
            FrameCallback callback = ImCallback;
            RecordParameters parameters = new RecordParameters(Device, 0, 0, 1, 0xAFF0, String.Empty, callback, 0x54, false, true, false, "");

            processorManager.ReadImplicit.SendReadImplicitRequest(parameters);
        }

        private void ImCallback(ScannerResponse scannerResponse)
        {
            ScanControl();
        }

        private void ReadModules()
        {
            FrameCallback callback = ModulesCallback;
            RecordParameters parameters = new RecordParameters(Device, 0, 0, 1, 0xF000, String.Empty, callback, 0x54, false, true, false, "");

            processorManager.ReadImplicit.SendReadImplicitRequest(parameters);
        }

        private void ModulesCallback(ScannerResponse scannerResponse)
        {
            ScanControl();
        }
    }
}
