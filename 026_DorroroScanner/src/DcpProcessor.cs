/*
 * Runs the PROFINET DCP side of the scanner: it sends Identify, Set, Signal and reset frames and
 * turns Identify and Get/Set responses into device records held by DataManager. A scan starts with
 * IdentifyDevices. Each response that matches the current identify-all Xid restarts identifyTimer,
 * and once that timer elapses the scan counts as finished. AssignParameters then fills gaps in
 * names and IP addresses. Each successful Set response moves its parameters through the delayed
 * lists, so a second Set or a unicast Identify follows a short timer. Outstanding requests are
 * matched to responses by Xid through dcpRequests, dcpIdentRequests and identifyAllrequest.
 */
using PcapDotNet.Packets;
using PcapDotNet.Packets.Ethernet;
using PcapDotNet.Packets.Pn;
using PcapDotNet.Packets.PnDcp;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;
using Velteza.Scanner.Domain.Utils;
using Dorroro.Scanner.DataStructures;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Dorroro.Scanner
{
    /// <summary>
    /// All lists, tables and timers are shared by the public entry points, the packet handlers and
    /// the timer callbacks. A DcpParameters entry moves from one list to the next as responses
    /// arrive, and is matched to its device only by comparing Mac with ChassisId.
    /// </summary>
    public class DcpProcessor :  ProcessorBase, IDisposable
    {
        /// <summary>
        /// Devices being signalled. IndicateTimer_Elapsed sends a new Signal frame to each of them
        /// on every tick until StopIndicateDevice removes the last one.
        /// </summary>
        private readonly List<IScannerDevice> indicateDevices;
        /// <summary>
        /// Holds only devices that existed when IdentifyDevices ran. Identify-all responses can
        /// upgrade these entries, and ResolveDeviceStates turns them into final states.
        /// </summary>
        private readonly Dictionary<IScannerDevice, ScannerInterfaceState> deviceStates;
        /// <summary>
        /// Pending automatic assignments built by AssignDeviceNames and AssignIpAddresses, at most
        /// one per kind and device. An entry leaves this list once its Set request has been sent.
        /// </summary>
        private readonly List<DcpParameters> automaticAssignments;
        /// <summary>
        /// Second assignments for a device, held until delayedAssignmentsTimer fires; each is
        /// queued after the first Set for that MAC succeeds.
        /// </summary>
        private readonly List<DcpParameters> delayedAssignments;
        /// <summary>
        /// Assignments already sent whose device still needs a unicast Identify once every Set for
        /// it has succeeded.
        /// </summary>
        private readonly List<DcpParameters> identParameters;
        /// <summary>
        /// Devices waiting for the unicast Identify that delayedIdentTimer sends.
        /// </summary>
        private readonly List<DcpParameters> delayedIdentParameters;
        /// <summary>
        /// On-demand devices waiting for the unicast Identify that delayedOnDemandIdentTimer sends.
        /// </summary>
        private readonly List<DcpParameters> delayedOnDemandIdentParameters;
        /// <summary>
        /// Parameters from callback-driven Sets and from resets. A success response for the same
        /// MAC moves them on so that the device is identified again.
        /// </summary>
        private readonly List<DcpParameters> onDemandParameters;

        /// <summary>
        /// Resends Signal frames while indicateDevices is non-empty.
        /// </summary>
        private readonly ScannerTimer indicateTimer;
        /// <summary>
        /// Fallback completion for an assignment run: when it elapses it resolves states and
        /// notifies, even if not every Set came back.
        /// </summary>
        private readonly ScannerTimer assignmentTimer;
        /// <summary>
        /// Restarted by every identify-all response; when it elapses the scan is treated as
        /// finished.
        /// </summary>
        private readonly ScannerTimer identifyTimer;

        /// <summary>
        /// Unicast requests (Set, Signal, reset, unicast Identify) keyed by Xid. An entry is
        /// removed when its response is handled.
        /// </summary>
        private readonly DcpRequestTable dcpRequests;
        /// <summary>
        /// On-demand Identify requests. Each entry has its own timer, which reports the device as
        /// unavailable if no response arrives.
        /// </summary>
        private readonly DcpIdentRequestTable dcpIdentRequests;
        /// <summary>
        /// The most recent multicast Identify-All. Responses are matched to it by comparing the Xid
        /// of its request with the Xid of the response.
        /// </summary>
        private DcpRequestTableEntry identifyAllrequest;

        private readonly ScannerTimer delayedAssignmentsTimer;
        private readonly ScannerTimer delayedIdentTimer;
        private readonly ScannerTimer delayedNotifyTimer;
        //On-Demand Communication
        private readonly ScannerTimer delayedOnDemandIdentTimer;

        /// <summary>
        /// Set by IdentifyTimer_Elapsed. ResolveDeviceStates does nothing while this is false, so
        /// states cannot be resolved before an identify-all scan has finished.
        /// </summary>
        private bool isIdentAllFinished;

        //--------------------------------------------------------------
        public DcpProcessor(ScannerDataManager dataManager, ScannerSettings settings, IScannerUtilities scannerUtilities)
            : base(dataManager, settings, scannerUtilities)
        {
            // The request tables and lists start empty. The timers are only created here and do
            // not run until a Start or Reset call. Exceptions thrown in timer callbacks go to
            // Utilities.HandleException.
            dcpRequests = new DcpRequestTable();
            dcpIdentRequests = new DcpIdentRequestTable();
            indicateDevices = new List<IScannerDevice>();
            deviceStates = new Dictionary<IScannerDevice, ScannerInterfaceState>();
            automaticAssignments = new List<DcpParameters>();
            delayedAssignments = new List<DcpParameters>();
            identParameters = new List<DcpParameters>();
            delayedIdentParameters = new List<DcpParameters>();
            onDemandParameters = new List<DcpParameters>();
            delayedOnDemandIdentParameters = new List<DcpParameters>();

            // Interval arguments: identify 3000, indicate, assignment, on-demand identify and
            // notify 2000, and the two delayed second-step timers 500. The short delays let
            // follow-up Sets and Identifies go out soon after a success.
            identifyTimer = new ScannerTimer(3000, IdentifyTimer_Elapsed, this.Utilities.HandleException);
            indicateTimer = new ScannerTimer(2000, IndicateTimer_Elapsed, this.Utilities.HandleException);
            assignmentTimer = new ScannerTimer(2000, AssignmentTimer_Elapsed, this.Utilities.HandleException);
            delayedAssignmentsTimer = new ScannerTimer(500, DelayedAssignmentTimer_Elapsed, this.Utilities.HandleException);
            delayedIdentTimer = new ScannerTimer(500, DelayedIdentTimer_Elapsed, this.Utilities.HandleException);
            delayedOnDemandIdentTimer = new ScannerTimer(2000, OnDemandDelayedIdentTimer_Elapsed, this.Utilities.HandleException);
            delayedNotifyTimer = new ScannerTimer(2000, DelayedNotifyTimer_Elapsed, this.Utilities.HandleException);
        }

        //--------------------------------------------------------------
        /// <summary>
        /// Executes an automatic network scan for Profinet interfaces.
        /// </summary>
        public void IdentifyDevices()
        {
            // Clearing the finished flag and deviceStates first stops a late timer tick or a stale
            // state from an earlier scan from resolving states in the middle of this one.
            this.isIdentAllFinished = false;

            this.deviceStates.Clear();

            foreach (IScannerDevice device in this.DataManager.Devices.ToList())
            {
                // Devices whose DeviceID equals 2147483646 never enter deviceStates, so
                // ResolveDeviceStates neither changes their state nor removes them.
                if (device.DeviceID != 2147483646)
                {
                    // Each tracked device starts as IsProfinetDevice. If it never answers the
                    // identify-all it keeps no HasIdentResponse flag and can be terminated later.
                    this.deviceStates[device] = ScannerInterfaceState.IsProfinetDevice;
                }
            }

            // Completion is signalled later by IdentifyTimer_Elapsed, not by this call. If
            // DataManager.MacAddress is empty, nothing is sent and no timer starts.
            this.SendDcpIdentifyAllRequest();
        }

        //--------------------------------------------------------------
        /// <summary>
        /// Assigns device names and ip parameters to interfaces.
        /// </summary>
        /// <param name="communicationFilter">Filters which interfaces are domain used.</param>
        public void AssignParameters(CommunicationFilter communicationFilter)
        {
            // Name entries are added before IP entries. For a device that lacks both,
            // FirstOrDefault below picks the name entry, and the IP entry stays behind until
            // UseDelayedParameters moves it after the name Set succeeds.
            this.automaticAssignments.Clear();

            if (Settings.AutomaticNameAssignment)
            {
                AssignDeviceNames();
            }

            if (Settings.AutomaticIpAssignment)
            {
                AssignIpAddresses();
            }

            // Example: two devices without names and without IP addresses give four entries. Only
            // the two name Sets go out now, and the IP Sets follow from the delayed path.
            if (this.automaticAssignments.Any())
            {
                foreach (IScannerDevice device in this.DataManager.Devices.ToList())
                {
                    // Devices rejected by the filter keep their entries in automaticAssignments.
                    // While any such entry remains, DelayedIdentTimer_Elapsed does not finish
                    // early, and assignmentTimer ends the run.
                    if(!communicationFilter.Invoke(device))
                    {
                        continue;
                    }

                    DcpParameters parameters = this.automaticAssignments.FirstOrDefault(p => p.Mac == device.ChassisId);

                    if (parameters != null)
                    {
                        // The entry moves to identParameters before its Set is sent, so a success
                        // response finds it there, or finds the device's second entry still in
                        // automaticAssignments.
                        this.automaticAssignments.Remove(parameters);
                        this.identParameters.Add(parameters);
                        SetDeviceParameters(device, parameters);
                    }
                }

                // Sets go out with a null callback here, so the results are only seen through
                // ProcessDcpGetSet and the timers.
                this.assignmentTimer.Start();
            }
            else
            {
                // With nothing to assign, states are resolved straight away. That only has an
                // effect if the identify-all scan already finished.
                ResolveDeviceStates();
                NotifyCommunicationFinished();
            }
        }

        //--------------------------------------------------------------
        public void IndicateDevice(IScannerDevice device)
        {
            // A device already in the list is ignored, so each device gets one immediate Signal,
            // after which only the timer repeats it.
            if (!this.indicateDevices.Contains(device))
            {
                this.indicateDevices.Add(device);

                SendDcpSignal(device);

                this.indicateTimer.Start();
            }
        }

        //--------------------------------------------------------------
        public void StopIndicateDevice(IScannerDevice device)
        {
            // The timer stops only when the last indicated device is removed.
            if (this.indicateDevices.Contains(device))
            {
                this.indicateDevices.Remove(device);

                if (!this.indicateDevices.Any())
                {
                    this.indicateTimer.Stop();
                }
            }
        }

        //--------------------------------------------------------------
        public void FactoryReset(IScannerDevice device)
        {
            // Sends a reset with value 0 and registers the MAC so that, on success, the device is
            // identified again.
            SendDcpFactoryReset(device);
        }

        //--------------------------------------------------------------
        public void ResetToFactory(IScannerDevice device, ushort parameters)
        {
            // Like FactoryReset, but the caller's value is passed to the reset layer.
            SendDcpResetToFactory(device, parameters);
        }

        //--------------------------------------------------------------
        public void SetDeviceParameters(IScannerDevice device, DcpParameters parameters)
        {
            // Without a callback the parameters are not added to onDemandParameters, so this call
            // alone does not lead to a unicast Identify.
            SetDeviceParameters(device, parameters, null);
        }

        //--------------------------------------------------------------
        public void SetDeviceParameters(IScannerDevice device, DcpParameters parameters, DcpCallback callback)
        {
            //Ip parameters
            if (parameters.ParameterType is DeviceParamsTypes.All or DeviceParamsTypes.Ip)
            {
                // For All or Ip, DHCP replaces a fixed address; these are alternatives, and at
                // most one IP-related Set is sent.
                if (parameters.UseDhcp)
                {
                    SetDhcp(device, parameters, callback);
                }
                else
                {
                    SetDeviceIp(device, parameters, callback);
                }
            }

            //Device name
            if (parameters.ParameterType is DeviceParamsTypes.All or DeviceParamsTypes.Name)
            {
                // For All, this is a second, separate Set request with its own dcpRequests entry,
                // so a callback can be invoked once per request.
                SetDeviceName(device, parameters, callback);
            }

            // Keeping the parameters lets the success response for this MAC schedule an on-demand
            // unicast Identify through UseDelayedParameters.
            if (callback != null)
            {
                this.onDemandParameters.Add(parameters);
            }
        }

        //--------------------------------------------------------------
        public void ProcessDcpIdentResponse(Packet packet)
        {
            // Matching order matters: on-demand entries are checked first, then unicast requests,
            // then the current identify-all, and only then, in capture mode, are unmatched
            // responses accepted. Responses matched to a unicast entry, or that match nothing
            // outside capture mode, never restart identifyTimer.
            PnDcpDatagram dcp = packet.PnDatagram().DcpIdentRes;

            if (dcp != null)
            {
                // An on-demand response only reports that the device is available; its data is not
                // parsed into a device record.
                if (this.dcpIdentRequests.TryGetDcpEntry(dcp.Xid, out DcpIdentRequestTableEntry ownDcpIdentRequest))
                {
                    OnDemandDcpIdentResponseCallback(ownDcpIdentRequest, true);
                }
                else if (this.dcpRequests.TryGetDcpEntry(dcp.Xid, out DcpRequestTableEntry dcpIdent))
                {
                    // The entry is removed before processing, so a duplicate response with the
                    // same Xid no longer matches and is dropped unless capture mode accepts it.
                    this.dcpRequests.Remove(dcpIdent);
                    ProcessDcpIdentResponseData(packet, dcpIdent);
                    DetectIpCollisions(this.DataManager.Devices);
                    this.DataManager.ItfTable.Update();
                }
                else if (this.identifyAllrequest != null && this.identifyAllrequest.Request.Ethernet.Pn.DcpIdentReq.Xid == dcp.Xid)
                {
                    // Each identify-all response pushes completion further out, so the scan ends
                    // only after a quiet interval.
                    this.identifyTimer.Reset();
                    ProcessDcpIdentResponseData(packet, this.identifyAllrequest);
                }
                else if(Settings.IsCapture)
                {
                    // The entry is built from the response packet itself, so its callback is null
                    // and no status is reported.
                    DcpRequestTableEntry entry = new DcpRequestTableEntry(packet);

                    // In capture mode an unmatched packet is processed under a throwaway entry set as
                    // identifyAllrequest, so ResolveDeviceState takes the identify-all branch. The
                    // field is left null afterwards.
                    this.identifyAllrequest = entry;
                    ProcessDcpIdentResponseData(packet, entry);
                    this.identifyAllrequest = null;
                }
            }
        }

        //--------------------------------------------------------------
        private void ProcessDcpIdentResponseData(Packet packet, DcpRequestTableEntry request)
        {
            // The response's source MAC is the device key. Lookups here ignore case, while
            // ProcessDcpGetSet and the timer handlers compare ChassisId exactly.
            PnDcpDatagram dcp = packet.PnDatagram().DcpIdentRes;
            string mac = packet.Ethernet.Source.ToString();

            // Null entries in the device list are skipped.
            IScannerDevice newDevice = this.DataManager.Devices.ToList().FirstOrDefault(p => p != null && p.ChassisId.Equals(mac, StringComparison.InvariantCultureIgnoreCase));

            // A new device is created but not yet added to DataManager; AddDevice does that below,
            // after its role is known.
            if (newDevice == null)
            {
                newDevice = this.DataManager.DomainFactory.CreateDevice();
                newDevice.ChassisId = mac;
                newDevice.SetControlInterface(this.DataManager.DeviceControl);
            }

            PrintDcpResponse(dcp);

            // Only blocks present in the response overwrite fields, so values from earlier
            // responses stay when a block is missing.
            if (dcp.BlockManufacturerSpecific != null)
            {
                newDevice.DeviceType = dcp.BlockManufacturerSpecific.DeviceVendorValue;
            }
            if (dcp.BlockNameOfStation != null)
            {
                newDevice.NameOfStation = dcp.BlockNameOfStation.NameOfStation;
            }
            if (dcp.BlockDeviceId != null)
            {
                newDevice.ManufacturerID = dcp.BlockDeviceId.VendorId;
                newDevice.DeviceID = dcp.BlockDeviceId.DeviceId;
            }
            if (dcp.BlockDeviceRole != null)
            {
                // The numeric role value is cast directly to ScannerInterfaceRole; AddDevice uses
                // it to choose between the controller and device lists.
                newDevice.InterfaceRole = (ScannerInterfaceRole)dcp.BlockDeviceRole.DeviceRoleDetails;
            }
            if (dcp.BlockIpParameter != null)
            {
                newDevice.IpAddress = dcp.BlockIpParameter.IpAddress.ToString();
                newDevice.NetworkMask = dcp.BlockIpParameter.SubnetMask.ToString();
                newDevice.GatewayIp = dcp.BlockIpParameter.StandardGateway.ToString();
            }

            if (dcp.BlockDeviceInstance != null)
            {
                byte highId = dcp.BlockDeviceInstance.DeviceInstanceHigh;
                byte lowId = dcp.BlockDeviceInstance.DeviceInstanceLow;

                // The instance table keeps one entry per device: it is created on the first
                // response and its high and low IDs are overwritten after that.
                if (!this.DataManager.DeviceInstanceTable.TryGetEntry(newDevice, out DeviceInstanceTableEntry deviceInstanceEntry))
                {
                    deviceInstanceEntry = new DeviceInstanceTableEntry(newDevice, highId, lowId);
                    this.DataManager.DeviceInstanceTable.Add(deviceInstanceEntry);
                }
                else
                {
                    deviceInstanceEntry.InstanceIdHigh = highId;
                    deviceInstanceEntry.InstanceIdLow = lowId;
                }
            }

            // The role must be set before AddDevice, because AddDevice picks the list from
            // InterfaceRole only when the device is first added.
            newDevice.IsLocal = true;
            AddDevice(newDevice);
            // The callback is told OK only after the device is stored and its state updated, so it
            // sees the current record.
            ResolveDeviceState(request, newDevice);
            NotifyDcpStatus(newDevice, request, DcpErrors.OK);
        }

        //--------------------------------------------------------------
        private void ResolveDeviceState(DcpRequestTableEntry request, IScannerDevice device)
        {
            // For unicast or capture responses, collisions and the interface table are recomputed
            // at once. For identify-all responses that work waits for ResolveDeviceStates.
            if (request != this.identifyAllrequest)
            {
                var devicesCopy = this.DataManager.Devices.ToList();
                DetectIpCollisions(devicesCopy);
                this.DataManager.ItfTable.Update();
            }
            else
            {
                // Devices first seen during this scan are not in deviceStates and get no state
                // entry here.
                if (this.deviceStates.ContainsKey(device))
                {
                    this.deviceStates[device] = ScannerInterfaceState.HasIdentResponse;
                }
            }
        }

        //--------------------------------------------------------------
        private void AddDevice(IScannerDevice newDevice)
        {
            // A device already in DataManager.Devices is not re-added, so a device that changes
            // role keeps its original list.
            if (newDevice != null && !this.DataManager.Devices.Contains(newDevice))
            {
                this.DataManager.Devices.Add(newDevice);

                // Controller-capable roles go only into Controllers; others go through
                // DataManager.AddDevice.
                if (newDevice.InterfaceRole.CanBeController())
                {
                    this.DataManager.Controllers.Add(newDevice);
                }
                else
                {
                    this.DataManager.AddDevice(newDevice);
                }
            }
        }

        //--------------------------------------------------------------
        public void ProcessDcpGetSet(Packet packet)
        {
            // Only ResponseSuccess frames with at least one block response are considered. Any
            // other frame leaves its request entry in dcpRequests.
            PnDcpDatagram dcp = packet.PnDatagram().DcpGetSet;

            if (dcp != null && dcp.ServiceType == DcpServiceType.ResponseSuccess && dcp.BlockResponses.Any())
            {
                string mac = packet.Ethernet.Source.ToString();

                // Responses whose Xid matches no pending request are ignored.
                if (this.dcpRequests.TryGetDcpEntry(dcp.Xid, out DcpRequestTableEntry requestEntry))
                {
                    //Error blocks are ignored in case blocks with no error are included.
                    PnDcpBlockResponse error = dcp.BlockResponses.Where(p => p.BlockError != DcpBlockError.BlockNoError).FirstOrDefault();
                    // The device lookup compares ChassisId exactly, unlike the case-insensitive
                    // lookup in ProcessDcpIdentResponseData.
                    IScannerDevice device = this.DataManager.Devices.ToList().FirstOrDefault(p => p.ChassisId == mac);

                    DcpBlockError blockError = DcpBlockError.BlockNoError;
                    if (error != null)
                    {
                        blockError = error.BlockError;
                    }

                    // The callback gets the first block whose error is not BlockNoError, or
                    // BlockNoError if there is none. Example: blocks [NoError, X, Y] report X.
                    NotifyDcpStatus(device, requestEntry, blockError);

                    // Follow-up steps run only after an error-free result, so a failed name Set
                    // never triggers the IP Set or the re-identify.
                    if (blockError == DcpBlockError.BlockNoError)
                    {
                        UseDelayedParameters(device);
                    }

                    this.dcpRequests.Remove(requestEntry);
                }
            }
        }

        //--------------------------------------------------------------
        private void UseDelayedParameters(IScannerDevice device)
        {
            // Checks in a fixed order. A second automatic assignment for the MAC wins and returns
            // early, so the device is re-identified only after its last Set succeeds.
            DcpParameters assignmentParameters = this.automaticAssignments.FirstOrDefault(p => p.Mac == device.ChassisId);

            if (assignmentParameters != null)
            {
                // Each success restarts this timer; DelayedAssignmentTimer_Elapsed then sends all
                // collected second assignments together.
                this.delayedAssignmentsTimer.Reset();
                this.automaticAssignments.Remove(assignmentParameters);
                this.delayedAssignments.Add(assignmentParameters);
                return;
            }

            // Unlike the branch above, this one does not return: a device found in identParameters
            // is also checked against onDemandParameters.
            DcpParameters identParameter = this.identParameters.FirstOrDefault(p => p.Mac == device.ChassisId);
            if (identParameter != null)
            {
                this.delayedIdentTimer.Reset();
                this.identParameters.Remove(identParameter);
                this.delayedIdentParameters.Add(identParameter);
            }

            // Covers callback-driven Sets and both reset commands. Each of them queues a unicast
            // Identify on delayedOnDemandIdentTimer.
            DcpParameters onDemandParameters = this.onDemandParameters.FirstOrDefault(p => p.Mac == device.ChassisId);
            if (onDemandParameters != null)
            {
                this.delayedOnDemandIdentTimer.Reset();
                this.onDemandParameters.Remove(onDemandParameters);
                this.delayedOnDemandIdentParameters.Add(onDemandParameters);
            }
        }

        //--------------------------------------------------------------
        public void Refresh()
        {
            // Stops every timer and clears every list and the dcpRequests table. dcpIdentRequests,
            // identifyAllrequest and isIdentAllFinished are not touched, so on-demand entries keep
            // their own timers and identify-all responses can still match.
            this.assignmentTimer.Stop();
            this.indicateTimer.Stop();
            this.indicateDevices.Clear();
            this.identifyTimer.Stop();
            this.delayedNotifyTimer.Stop();
            this.delayedOnDemandIdentTimer.Stop();
            this.delayedAssignmentsTimer.Stop();
            this.delayedIdentTimer.Stop();
            this.automaticAssignments.Clear();
            this.delayedAssignments.Clear();
            this.identParameters.Clear();
            this.delayedIdentParameters.Clear();
            this.dcpRequests.Clear();
            this.deviceStates.Clear();
            this.onDemandParameters.Clear();
            this.delayedOnDemandIdentParameters.Clear();
        }

        //--------------------------------------------------------------
        private void NotifyDcpStatus(IScannerDevice device, DcpRequestTableEntry entry, DcpErrors status)
        {
            // Requests built without a callback, such as identify-all, Signal and automatic Sets,
            // are skipped here.
            DcpCallback callback = entry.Callback;
            callback?.Invoke(device, status);
        }

        //--------------------------------------------------------------
        private void AssignDeviceNames()
        {
            //Only consider devices without name
            var withoutNameDevices = this.DataManager.Devices.ToList().Where(d => string.IsNullOrEmpty(d.NameOfStation)).ToList();

            // Each name comes from FindUnusedDeviceName with DataManager.UsedDeviceNames.
            if (withoutNameDevices.Any())
            {
                foreach (IScannerDevice device in withoutNameDevices)
                {
                    string name = this.DataManager.Devices.FindUnusedDeviceName(device, this.DataManager.UsedDeviceNames);

                    DcpParameters assignment = new               DcpParameters
                    {
                        Mac = device.ChassisId,
                        Name=name,
                        ParameterType = DeviceParamsTypes.Name

                    };

                    this.automaticAssignments.Add(assignment);
                }
            }
        }

        //--------------------------------------------------------------
        private void AssignIpAddresses()
        {
            //Only consider devices without ip address
            var withoutIpDevices = this.DataManager.Devices.ToList().Where(d => (string.IsNullOrEmpty(d.IpAddress) || d.IpAddress == "0.0.0.0") && d.DeviceID < 65535).ToList();

            if (withoutIpDevices.Any())
            {
                string start = Settings.AutomaticIpAddress;
                string mask = Settings.AutomaticSubnetMask;

                // Both settings must parse as IP addresses. Otherwise no IP assignments are made,
                // and name assignments still go ahead.
                if (IPAddress.TryParse(start, out _) && IPAddress.TryParse(mask, out _))
                {
                    foreach (IScannerDevice device in withoutIpDevices)
                    {
                        string ipAddress = string.Empty;

                        // Retries until the candidate is non-empty, differs from every address
                        // already assigned in this pass, and is not UserIpAddress. This keeps the
                        // result distinct even if FindUnusedIpAddress repeats a result from the
                        // list it was given.
                        while (string.IsNullOrEmpty(ipAddress) || 
                            this.automaticAssignments.Any(p => string.Equals(p.Ip, ipAddress, StringComparison.InvariantCultureIgnoreCase)) ||
                            this.DataManager.UserIpAddress.Equals(ipAddress,StringComparison.InvariantCultureIgnoreCase))
                        {
                            ipAddress = this.DataManager.Devices.FindUnusedIpAddress(start, mask, this.DataManager.UsedIpAddresses);
                        }

                        DcpParameters assignment = new DcpParameters
                        {
                            Mac = device.ChassisId,
                            Ip = ipAddress,
                            SubnetMask = mask,
                            Gateway = "0.0.0.0",
                            ParameterType = DeviceParamsTypes.Ip
                        };

                        this.automaticAssignments.Add(assignment);
                    }
                }
            }
        }

        //--------------------------------------------------------------
        private void SetDhcp(IScannerDevice device, DcpParameters parameters, DcpCallback callback)
        {
            // DHCP mode sends a client-ID layer built from the parameters and leaves the device's
            // local IP fields unchanged.
            PnDcpLayer dcpLayer = LayerBuilder.BuildDcpDhcpClientIdLayer(parameters, DcpDhcpSuboption.CLIENT_ID);
            SendDcpGetSetRequest(device, dcpLayer, parameters.ParameterType, callback);
        }

        //--------------------------------------------------------------
        private void SetDeviceIp(IScannerDevice device, DcpParameters parameters, DcpCallback callback)
        {
            // The layer is built first, and then the local model is updated before any response
            // arrives, so the UI shows the new values even if the Set later fails.
            PnDcpLayer dcpLayer = LayerBuilder.BuildDcpIpParametersLayer(parameters, DcpIpSuboption.IP_PARAMETER);

            //Update local device params
            device.IpAddress = parameters.Ip;
            device.NetworkMask = parameters.SubnetMask;
            device.GatewayIp = parameters.Gateway;

            SendDcpGetSetRequest(device, dcpLayer, parameters.ParameterType, callback);
        }

        //--------------------------------------------------------------
        private void SetDeviceName(IScannerDevice device, DcpParameters parameters, DcpCallback callback)
        {
            // The layer is built from parameters.Name, independent of the rename below.
            PnDcpLayer dcpLayer = LayerBuilder.BuildDcpNameOfStationLayer(parameters, DcpDevicePropsSuboption.STATION_NAME);

            // The primary interface is found by the device's old name, so this lookup must come
            // before NameOfStation is overwritten.
            IScannerInterface primaryInterface = device.ScannerInterfaces.FirstOrDefault(p => string.Equals(device.NameOfStation, p.NameOfStation));

            //Update local device params
            device.NameOfStation = parameters.Name;

            //Update primary interface if present
            if (primaryInterface != null)
            {
                primaryInterface.NameOfStation = device.NameOfStation;
            }

            SendDcpGetSetRequest(device, dcpLayer, parameters.ParameterType, callback);
        }

        //--------------------------------------------------------------
        private void SendDcpGetSetRequest(IScannerDevice device, PnDcpLayer dcpLayer, DeviceParamsTypes paramType, DcpCallback callback)
        {
            // Set, Signal and reset frames are all sent with frame ID Alarm, and only identify
            // frames use Ident.
            Packet packet = BuildDcpPacket(this.DataManager.MacAddress, device.ChassisId, dcpLayer, PnioFrameId.Alarm);
            DcpRequestTableEntry tableEntry = new DcpRequestTableEntry(packet, paramType, callback);
            this.dcpRequests.Add(tableEntry);
            // The entry is added to dcpRequests before the packet is queued, so even a very fast
            // response finds its Xid.
            this.Utilities.Communication.HighBuffer.Enqueue(packet);
        }

        //--------------------------------------------------------------
        private void IdentifyTimer_Elapsed()
        {
            // Stopping first keeps the callback from repeating, and the flag lets
            // ResolveDeviceStates act from now on.
            this.identifyTimer.Stop();
            this.isIdentAllFinished = true;

            //notify ui
            NotifyCommunicationFinished();
        }

        //--------------------------------------------------------------
        private void AssignmentTimer_Elapsed()
        {
            // Runs only if the delayed path did not stop this timer first.
            this.assignmentTimer.Stop();

            //resolve
            ResolveDeviceStates();

            //notify ui
            NotifyCommunicationFinished();
        }

        //--------------------------------------------------------------
        private void DelayedAssignmentTimer_Elapsed()
        {
            // The loop works on a copy, so each entry is removed while iterating; entries whose
            // MAC is no longer in Devices are dropped without being sent.
            this.delayedAssignmentsTimer.Stop();

            foreach (var assignment in this.delayedAssignments.ToList())
            {
                this.delayedAssignments.Remove(assignment);
                IScannerDevice device = this.DataManager.Devices.ToList().FirstOrDefault(p => p.ChassisId == assignment.Mac);

                if (device != null)
                {
                    // These second Sets are not added to identParameters. The device's first
                    // entry, still there, triggers the re-identify after this Set succeeds.
                    SetDeviceParameters(device, assignment);
                }
            }
        }

        //--------------------------------------------------------------
        private void DelayedIdentTimer_Elapsed()
        {
            // Each device still present gets a unicast Identify through dcpRequests. Its response
            // takes the non-identify-all path and updates collisions at once.
            this.delayedIdentTimer.Stop();

            foreach (var parameters in this.delayedIdentParameters.ToList())
            {
                this.delayedIdentParameters.Remove(parameters);

                IScannerDevice device = this.DataManager.Devices.ToList().FirstOrDefault(p => p.ChassisId == parameters.Mac);

                if (device != null)
                {
                    SendDcpIdentifyAllRequest(parameters.Mac, parameters.ParameterType, null);
                }
            }

            // Once no automatic assignment is left, the fallback timer is stopped and
            // delayedNotifyTimer gives the unicast Identify responses time to arrive before states
            // are resolved.
            if (!this.automaticAssignments.Any())
            {
                this.assignmentTimer.Stop();
                this.delayedNotifyTimer.Reset();
            }
        }

        //--------------------------------------------------------------
        private void DelayedNotifyTimer_Elapsed()
        {
            // This is the normal end of an automatic assignment run; assignmentTimer is the other.
            this.delayedNotifyTimer.Stop();

            //resolve
            ResolveDeviceStates();

            //notify ui
            NotifyCommunicationFinished();
        }

        //--------------------------------------------------------------
        private void OnDemandDelayedIdentTimer_Elapsed()
        {
            // Same as DelayedIdentTimer_Elapsed but never stops assignment or notify timers, so
            // on-demand work does not end an assignment run.
            this.delayedOnDemandIdentTimer.Stop();

            foreach (var parameters in this.delayedOnDemandIdentParameters.ToList())
            {
                this.delayedOnDemandIdentParameters.Remove(parameters);

                IScannerDevice device = this.DataManager.Devices.ToList().FirstOrDefault(p => p.ChassisId == parameters.Mac);

                if (device != null)
                {
                    SendDcpIdentifyAllRequest(parameters.Mac, parameters.ParameterType, null);
                }
            }
        }

        //--------------------------------------------------------------
        private void IndicateTimer_Elapsed()
        {
            // Terminated devices stay in the list but receive no Signal. The timer is restarted
            // after every pass, so signalling goes on until StopIndicateDevice or Refresh.
            foreach (IScannerDevice device in this.indicateDevices)
            {
                if (!device.InterfaceState.HasFlag(ScannerInterfaceState.IsTerminated))
                {
                    SendDcpSignal(device);
                }
            }

            this.indicateTimer.Reset();
        }

        //--------------------------------------------------------------
        private void ResolveDeviceStates()
        {
            // Runs only after an identify-all has finished, so the early calls from
            // AssignParameters and the timers do nothing during a scan.
            if (this.isIdentAllFinished)
            {
                var devices = this.DataManager.Devices.ToList();

                //Resolve interface states
                foreach (KeyValuePair<IScannerDevice, ScannerInterfaceState> entry in deviceStates.ToList())
                {
                    IScannerDevice device = entry.Key;

                    // A device is terminated only if it missed the identify-all and is in neither
                    // NonProfinetDevices nor IpForwardedDevices.
                    if (!entry.Value.HasFlag(ScannerInterfaceState.HasIdentResponse) && 
                        !this.DataManager.NonProfinetDevices.Contains(device) && 
                        !this.DataManager.IpForwardedDevices.Contains(device))
                    {
                        device.InterfaceState = ScannerInterfaceState.IsTerminated;
                    }
                    else if (!entry.Key.IsCommunicationPossible() || string.IsNullOrEmpty(device.NameOfStation))
                    {
                        // States are assigned, not combined with earlier flags, so any earlier
                        // conflict flag is cleared before DetectIpCollisions runs.
                        device.InterfaceState = ScannerInterfaceState.IsProfinetDevice;
                    }
                    else
                    {
                        device.InterfaceState = ScannerInterfaceState.HasIdentResponse;
                    }
                }

                // The device list was copied before this pass, and collision flags are recomputed
                // on it after the states above.
                DetectIpCollisions(devices);
                this.DataManager.ItfTable.Update();

                //Remove non profinet-devices if no profinet interface is found
                foreach (IScannerDevice device in this.DataManager.Devices.ToList())
                {
                    // Every device gets its name updated, terminated or not.
                    device.UpdateDeviceName();

                    // Example: a terminated device whose ChassisId is one of its merged device's
                    // interfaces removes both the merged device and itself. If the merged device
                    // still has an interface matching a controller, the ItfTable entry is kept.
                    if (device.InterfaceState.HasFlag(ScannerInterfaceState.IsTerminated))
                    {
                        //Check if single profinet port avaible
                        if (this.DataManager.ItfTable.TryGetEntry(device, out ItfTableEntry itfTableEntry))
                        {
                            // Only when the terminated device is one of the merged device's
                            // interfaces are the merged device and the device removed.
                            if (itfTableEntry.MergedDevice.ScannerInterfaces.Any(s => s.ChassisId == device.ChassisId))
                            {
                                //Primary Interface
                                this.DataManager.RemoveDevice(itfTableEntry.MergedDevice);
                                this.DataManager.Devices.Remove(device);
                            }

                            //Secondary interface(s)
                            this.DataManager.Controllers.Remove(device);

                            // The table entry is dropped once no interface of the merged device
                            // matches a remaining controller by ChassisId.
                            if (!itfTableEntry.MergedDevice.ScannerInterfaces.Any(s => this.DataManager.Controllers.Any(d => d.ChassisId == s.ChassisId)))
                            {
                                this.DataManager.ItfTable.Remove(itfTableEntry);
                            }
                        }
                        else
                        {
                            // Devices without an interface table entry are removed from
                            // DataManager, the EPM table and the device list.
                            this.DataManager.RemoveDevice(device);
                            this.DataManager.EpmTable.Remove(device);
                            this.DataManager.Devices.Remove(device);
                        }
                    }
                }
            }
        }

        //--------------------------------------------------------------
        public void UpdateDeviceStates()
        {
            var devices = this.DataManager.Devices.ToList();

            foreach (IScannerDevice device in devices)
            {
                device.UpdateDeviceName();

                if (device.IpAddress != "0.0.0.0")
                {
                    device.InterfaceState = ScannerInterfaceState.HasIdentResponse;
                }
            }

            DetectIpCollisions(devices);
            this.DataManager.ItfTable.Update();
        }

        //--------------------------------------------------------------
        public void DetectIpCollisions(List<IScannerDevice> devices)
        {
            // Compares every device with every other one, so the cost grows with the square of the
            // list size, and states are overwritten in place.
            foreach (IScannerDevice device in devices)
            {
                //ip collisions
                if (device.IpAddress != "0.0.0.0" && devices.Any(p => device != p && p.IpAddress == device.IpAddress))
                {
                    device.InterfaceState = ScannerInterfaceState.HasIpConflict;
                }

                //Dupilcate names (must not be a merged device)
                if (!string.IsNullOrEmpty(device.NameOfStation) && devices.Any(p => device != p && CompareInterfaces(device, p)))
                {
                    // A name conflict is added to an IP conflict but otherwise replaces the state,
                    // so a device can end up with both flags.
                    if (device.InterfaceState.HasFlag(ScannerInterfaceState.HasIpConflict))
                    {
                        device.InterfaceState |= ScannerInterfaceState.HasNameConflict;
                    }
                    else
                    {
                        device.InterfaceState = ScannerInterfaceState.HasNameConflict;
                    }
                }
            }
        }

        //--------------------------------------------------------------
        private bool CompareInterfaces(IScannerDevice device, IScannerDevice similarDevice)
        {
            // True when some pair of interfaces has different ChassisIds but the same
            // NameOfStation, ignoring case. Interfaces sharing a ChassisId never count as
            // duplicates.
            foreach (IScannerInterface itf1 in device.ScannerInterfaces)
            {
                foreach (IScannerInterface itf2 in similarDevice.ScannerInterfaces)
                {
                    if (!itf1.ChassisId.Equals(itf2.ChassisId, StringComparison.InvariantCultureIgnoreCase) &&
                        itf1.NameOfStation.Equals(itf2.NameOfStation, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        //Dcp Commands
        //--------------------------------------------------------------
        public void SendDcpIdentifyAllRequest()
        {
            // If DataManager.MacAddress is empty, nothing is sent, identifyAllrequest keeps its
            // old value and identifyTimer stays stopped.
            string mac = this.DataManager.MacAddress;

            if (!string.IsNullOrEmpty(mac))
            {
                PnDcpLayer dcpLayer = LayerBuilder.BuildDcpIdentifyAllLayer();
                // The fixed multicast destination reaches many devices with one frame. Responses
                // come back under this packet's Xid.
                Packet packet = this.BuildDcpPacket(mac, "01:0e:cf:00:00:00", dcpLayer, PnioFrameId.Ident);
                // Replacing the field means responses to an earlier identify-all no longer match
                // and are dropped, or accepted only in capture mode.
                this.identifyAllrequest = new DcpRequestTableEntry(packet);
                this.Utilities.Communication.NormalBuffer.Enqueue(packet);
                // Multicast identify frames go to NormalBuffer, while unicast commands use
                // HighBuffer.
                this.identifyTimer.Start();
            }
        }

        //--------------------------------------------------------------
        public void SendOnDemandDcpIdentifyAllRequest(string destinationMacAddress, DcpIdentCallback callback)
        {
            // Does nothing if the local MAC is empty, and then the callback is never invoked.
            string mac = this.DataManager.MacAddress;

            if (!string.IsNullOrEmpty(mac))
            {
                PnDcpLayer dcpLayer = LayerBuilder.BuildDcpIdentifyAllLayer();
                Packet packet = this.BuildDcpPacket(mac, destinationMacAddress, dcpLayer, PnioFrameId.Ident);
                // The entry has its own timer. Its expiry leads to RequestEntry_TimerElapsed, and
                // a matching response leads to OnDemandDcpIdentResponseCallback; both end in the
                // same cleanup.
                DcpIdentRequestTableEntry tableEntry = new DcpIdentRequestTableEntry(packet, callback, this.Utilities.HandleException);
                // The handler is attached before the entry is stored and the packet queued, so an
                // early expiry is not missed.
                tableEntry.TimerElapsed += RequestEntry_TimerElapsed;
                this.dcpIdentRequests.Add(tableEntry);
                this.Utilities.Communication.NormalBuffer.Enqueue(packet);
            }
        }

        //--------------------------------------------------------------
        private void RequestEntry_TimerElapsed(object sender, EventArgs e)
        {
            // On expiry the device is reported as unavailable, via the shared cleanup.
            DcpIdentRequestTableEntry tableEntry = sender as DcpIdentRequestTableEntry;

            if(sender != null)
            {
                OnDemandDcpIdentResponseCallback(tableEntry, false);
            }
        }

        //--------------------------------------------------------------
        private void OnDemandDcpIdentResponseCallback(DcpIdentRequestTableEntry request, bool isAvailable)
        {
            // Stopping the timer and detaching the handler first keeps a late expiry from
            // reporting the request a second time after a response.
            request.StopTimer();
            request.TimerElapsed -= RequestEntry_TimerElapsed;

            this.dcpIdentRequests.Remove(request);
            OnDemandDcpIdentRequestFinished(request, isAvailable);
        }

        //--------------------------------------------------------------
        private static void OnDemandDcpIdentRequestFinished(DcpIdentRequestTableEntry request, bool isAvailable)
        {
            // The callback gets the destination MAC of the original request, not the responder's
            // source address.
            DcpIdentCallback callback = request.Callback;
            callback?.Invoke(request.Request.DestinationMacAddress(), isAvailable);
        }

        //--------------------------------------------------------------
        public void SendDcpIdentifyAllRequest(string destinationMac, DeviceParamsTypes paramType, DcpCallback callback)
        {
            // Unicast Identify for one MAC, tracked in dcpRequests, so its response is parsed and
            // collisions are updated at once.
            string mac = this.DataManager.MacAddress;

            if (!string.IsNullOrEmpty(mac))
            {
                PnDcpLayer dcpLayer = LayerBuilder.BuildDcpIdentifyAllLayer();
                Packet packet = this.BuildDcpPacket(mac, destinationMac, dcpLayer, PnioFrameId.Ident);
                DcpRequestTableEntry tableEntry = new DcpRequestTableEntry(packet, paramType, callback);
                this.dcpRequests.Add(tableEntry);
                this.Utilities.Communication.HighBuffer.Enqueue(packet);
            }
        }

        //--------------------------------------------------------------
        private void SendDcpSignal(IScannerDevice device)
        {
            // Signal frames get a dcpRequests entry so their responses are matched by Xid rather
            // than taken as new devices.
            string mac = this.DataManager.MacAddress;

            if (!string.IsNullOrEmpty(mac))
            {
                PnDcpLayer dcpLayer = LayerBuilder.BuildDcpSignalLayer();
                Packet packet = this.BuildDcpPacket(mac, device.ChassisId, dcpLayer, PnioFrameId.Alarm);
                // The entry has no callback; it is removed when ProcessDcpGetSet handles a success
                // response for it.
                DcpRequestTableEntry tableEntry = new DcpRequestTableEntry(packet);
                this.dcpRequests.Add(tableEntry);
                this.Utilities.Communication.HighBuffer.Enqueue(packet);
            }
        }

        //--------------------------------------------------------------
        private void SendDcpFactoryReset(IScannerDevice device)
        {
            // Sends a factory reset with value 0, addressed to the device's ChassisId.
            string mac = this.DataManager.MacAddress;

            if (!string.IsNullOrEmpty(mac))
            {
                PnDcpLayer dcpLayer = LayerBuilder.BuildDcpResetFactorySettingsLayer(0, DcpControlSuboption.FactoryReset);
                Packet packet = this.BuildDcpPacket(mac, device.ChassisId, dcpLayer, PnioFrameId.Alarm);
                DcpRequestTableEntry tableEntry = new DcpRequestTableEntry(packet);
                this.dcpRequests.Add(tableEntry);
                DcpParameters parameters = new DcpParameters()
                {
                    Mac = device.ChassisId,
                    ParameterType = DeviceParamsTypes.All
                };

                // With ParameterType All, a success response makes UseDelayedParameters schedule
                // an on-demand unicast Identify that reloads the reset values.
                this.onDemandParameters.Add(parameters);
                this.Utilities.Communication.HighBuffer.Enqueue(packet);
            }
        }

        //--------------------------------------------------------------
        private void SendDcpResetToFactory(IScannerDevice device, ushort parameters)
        {
            // Same flow as SendDcpFactoryReset, except the caller's value goes into the reset
            // layer with the ResetToFactory suboption.
            string mac = this.DataManager.MacAddress;

            if (!string.IsNullOrEmpty(mac))
            {
                PnDcpLayer dcpLayer = LayerBuilder.BuildDcpResetFactorySettingsLayer(parameters, DcpControlSuboption.ResetToFactory);
                Packet packet = this.BuildDcpPacket(mac, device.ChassisId, dcpLayer, PnioFrameId.Alarm);
                DcpRequestTableEntry tableEntry = new DcpRequestTableEntry(packet);
                this.dcpRequests.Add(tableEntry);
                DcpParameters dcpparameters = new DcpParameters()
                {
                    Mac = device.ChassisId,
                    ParameterType = DeviceParamsTypes.All
                };

                this.onDemandParameters.Add(dcpparameters);
                this.Utilities.Communication.HighBuffer.Enqueue(packet);
            }
        }

        //PacketBuilder
        //--------------------------------------------------------------
        public Packet BuildDcpPacket(string sourceMac, string destinationMac, PnDcpLayer dcpLayer, PnioFrameId frameId)
        {
            // Layers are stacked Ethernet, then PN frame ID, then DCP.
            var ethernetLayer = LayerBuilder.BuildEthernetLayer(sourceMac, destinationMac);
            var pnLayer = LayerBuilder.BuildPnLayer(frameId);
            PacketBuilder packetBuilder = new PacketBuilder(ethernetLayer, pnLayer, dcpLayer);
            // The packet is stamped with the local time when it is built.
            return packetBuilder.Build(DateTime.Now);
        }

        //--------------------------------------------------------------
        private void PrintDcpResponse(PnDcpDatagram dcp)
        {
            // Writes only when Settings.IsDebug is on, and prints only the blocks present in the
            // response.
            if (Settings.IsDebug)
            {
                Console.WriteLine();
                Console.WriteLine("DCP");
                Console.WriteLine();
                Console.WriteLine("ServiceId: " + dcp.ServiceId.ToString());
                Console.WriteLine("ServiceType: " + dcp.ServiceType.ToString());
                Console.WriteLine("Xid: " + dcp.Xid.ToString());
                Console.WriteLine("DcpDataLength: " + dcp.DcpDataLength.ToString());

                if (dcp.BlockDeviceOptions != null)
                {
                    Console.WriteLine("Option: " + dcp.BlockDeviceOptions.Option.ToString());
                    Console.WriteLine("Suboption: " + dcp.BlockDeviceOptions.Suboption.ToString());
                    Console.WriteLine("DcpBlockLength: " + dcp.BlockDeviceOptions.DcpBlockLength.ToString());
                    Console.WriteLine("BlockInfo: " + dcp.BlockDeviceOptions.BlockInfo.ToString());

                    foreach (PnDcpBlockDeviceOption option in dcp.BlockDeviceOptions.Options)
                    {
                        Console.WriteLine("Option: " + option.Option.ToString());
                        Console.WriteLine("Suboption: " + option.Suboption.ToString());
                    }
                }
                if (dcp.BlockManufacturerSpecific != null)
                {
                    Console.WriteLine("Option: " + dcp.BlockManufacturerSpecific.Option.ToString());
                    Console.WriteLine("Suboption: " + dcp.BlockManufacturerSpecific.Suboption.ToString());
                    Console.WriteLine("DcpBlockLength: " + dcp.BlockManufacturerSpecific.DcpBlockLength.ToString());
                    Console.WriteLine("BlockInfo: " + dcp.BlockManufacturerSpecific.BlockInfo.ToString());
                    Console.WriteLine("DeviceVendorValue: " + dcp.BlockManufacturerSpecific.DeviceVendorValue);
                }
                if (dcp.BlockNameOfStation != null)
                {
                    Console.WriteLine("Option: " + dcp.BlockNameOfStation.Option.ToString());
                    Console.WriteLine("Suboption: " + dcp.BlockNameOfStation.Suboption.ToString());
                    Console.WriteLine("DcpBlockLength: " + dcp.BlockNameOfStation.DcpBlockLength.ToString());
                    Console.WriteLine("BlockInfo: " + dcp.BlockNameOfStation.BlockInfo.ToString());
                    Console.WriteLine("NameOfStation: " + dcp.BlockNameOfStation.NameOfStation);
                }
                if (dcp.BlockDeviceId != null)
                {
                    Console.WriteLine("Option: " + dcp.BlockDeviceId.Option.ToString());
                    Console.WriteLine("Suboption: " + dcp.BlockDeviceId.Suboption.ToString());
                    Console.WriteLine("DcpBlockLength: " + dcp.BlockDeviceId.DcpBlockLength.ToString());
                    Console.WriteLine("VendorId: " + dcp.BlockDeviceId.VendorId.ToString());
                    Console.WriteLine("DeviceId: " + dcp.BlockDeviceId.DeviceId.ToString());
                }
                if (dcp.BlockDeviceRole != null)
                {
                    Console.WriteLine("Option: " + dcp.BlockDeviceRole.Option.ToString());
                    Console.WriteLine("Suboption: " + dcp.BlockDeviceRole.Suboption.ToString());
                    Console.WriteLine("DcpBlockLength: " + dcp.BlockDeviceRole.DcpBlockLength.ToString());
                    Console.WriteLine("DeviceRoleDetails: " + dcp.BlockDeviceRole.DeviceRoleDetails.ToString());
                }
                if (dcp.BlockIpParameter != null)
                {
                    Console.WriteLine("Option: " + dcp.BlockIpParameter.Option.ToString());
                    Console.WriteLine("Suboption: " + dcp.BlockIpParameter.Suboption.ToString());
                    Console.WriteLine("DcpBlockLength: " + dcp.BlockIpParameter.DcpBlockLength.ToString());
                    Console.WriteLine("IpAddress: " + dcp.BlockIpParameter.IpAddress.ToString());
                    Console.WriteLine("SubnetMask: " + dcp.BlockIpParameter.SubnetMask.ToString());
                    Console.WriteLine("StandardGateway: " + dcp.BlockIpParameter.StandardGateway.ToString());
                }
            }
        }

        #region IDisposable Support

        //--------------------------------------------------------------
        protected virtual void Dispose(bool disposing)
        {
            // Only the timers are disposed; lists and request tables are left to garbage
            // collection.
            if (disposing)
            {
                this.indicateTimer?.Dispose();
                this.assignmentTimer?.Dispose();
                this.identifyTimer?.Dispose();
                this.delayedAssignmentsTimer?.Dispose();
                this.delayedIdentTimer?.Dispose();
                this.delayedNotifyTimer?.Dispose();
                this.delayedOnDemandIdentTimer?.Dispose();
            }
        }

        //--------------------------------------------------------------
        public void Dispose()
        {
            // Disposes the timers and suppresses finalization.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable Support
    }
}
