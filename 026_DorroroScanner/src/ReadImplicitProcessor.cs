/*
 * Sends read-implicit RPC requests to scanned devices, tracks each request by its RPC sequence
 * number in one of two tables (cyclic or on-demand), reassembles fragmented responses and passes
 * finished responses to a cyclic record processor. Batch sends clear the cyclic table, queue
 * requests for the selected devices and start a timer. Each matched response removes its entry and
 * either resets the timer or, once the table is empty, stops it and reports that communication
 * finished. On-demand requests use the higher-priority send buffer and end by invoking the entry's
 * callback. Requests for devices with no EPM entry wait in a list until an EPM lookup response
 * arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PcapDotNet.Packets;
using PcapDotNet.Packets.Ethernet;
using PcapDotNet.Packets.IpV4;
using PcapDotNet.Packets.PnioCm;
using PcapDotNet.Packets.Rpc;
using PcapDotNet.Packets.Transport;
using Dorroro.Scanner.DataStructures;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Pnio.ReadImplicit.Domain;
using Dorroro.Scanner.Pnio.ReadImplicit.Factories;
using Dorroro.Scanner.Utilities.Extensions;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner
{
	public class ReadImplicitProcessor : ProcessorBase, IDisposable
	{
		/// <summary>
		/// Pending batch requests, looked up by RPC sequence number. The table is cleared at the
		/// start of every batch and by Refresh.
		/// </summary>
		private readonly RequestTable cyclicRequests;

		/// <summary>
		/// Pending single requests. An entry leaves the table when its response is handled or its
		/// callback is discarded.
		/// </summary>
		private readonly RequestTable onDemandRequests;

		private readonly ScannerTimer readImplTimer;

		private readonly EpmProcessor epmProcessor;

		/// <summary>
		/// Requests parked until the EPM lookup for their device answers. StartReadImplicit drains
		/// them by gateway MAC.
		/// </summary>
		private readonly List<IScannerRecordParameters> implicitReadRequests;

		private readonly ICyclicRecordProcessor recordProcessor;

		public ReadImplicitProcessor(ScannerDataManager dataManager, ScannerSettings settings, IScannerUtilities scannerUtilities, EpmProcessor epmProcessor) : base(dataManager, settings, scannerUtilities)
		{
			// Gives the record processor both send paths of this class, so it can queue more
			// requests through the same tables.
			ReadImplicitActions readImplicitActions = new ReadImplicitActions
			{
				SendOnDemandReadImplicitRequest = SendOnDemandReadImplicitRequest,
				SendReadImplicitRequest = SendReadImplicitRequest
			};
			recordProcessor = new CyclicRecordProcessorFactory().Create(dataManager, readImplicitActions);
			cyclicRequests = new RequestTable();
			onDemandRequests = new RequestTable();
			implicitReadRequests = new List<IScannerRecordParameters>();
			this.epmProcessor = epmProcessor;
			// The timer is built with 3000 and ReadImplTimer_Elapsed, which ends the batch.
			// Exceptions raised in the timer are passed to Utilities.HandleException.
			readImplTimer = new ScannerTimer(3000, ReadImplTimer_Elapsed, Utilities.HandleException);
		}

		/// <summary>
		/// Returns true when the packet's RPC sequence number matches a pending entry in either
		/// table. Packets without an RPC datagram return false.
		/// </summary>
		public bool ContainsRequest(Packet packet)
		{
			RpcDatagram rpcDatagram = packet.RpcDatagram();
			if (rpcDatagram != null)
			{
				RequestTableEntry cyclicEntry;
				if (cyclicRequests.TryGetRpcEntry(rpcDatagram.SequenceNum, out cyclicEntry))
				{
					return true;
				}
				RequestTableEntry onDemandEntry;
				if (onDemandRequests.TryGetRpcEntry(rpcDatagram.SequenceNum, out onDemandEntry))
				{
					return true;
				}
			}
			return false;
		}

		public bool ContainsCyclicRequest(Packet packet)
		{
			RpcDatagram rpcDatagram = packet.RpcDatagram();
			RequestTableEntry value;
			if (rpcDatagram != null && cyclicRequests.TryGetRpcEntry(rpcDatagram.SequenceNum, out value))
			{
				return true;
			}
			return false;
		}

		public void ProcessReadImplicitResponse(Packet packet)
		{
			RpcDatagram rpcDatagram = packet.RpcDatagram();
			if (rpcDatagram == null)
			{
				return;
			}
			// Responses are accepted only if their Ethernet source MAC equals some device's
			// RoutingGatewayMac. Packets from any other sender are dropped here.
			string mac = packet.Ethernet.Source.ToString();
			IScannerDevice scannerDevice = (from p in DataManager.Devices.ToList()
				where p.RoutingGatewayMac == mac
				select p).FirstOrDefault();
			if (scannerDevice == null)
			{
				return;
			}
			// Every fragment passes through reassembly. Only the last fragment, or an unfragmented
			// datagram, goes on to record handling, and then responsePacket is the merged packet.
			Packet responsePacket = ProcessFragments(packet);
			if (rpcDatagram.Flags1.LastFragment || !rpcDatagram.Flags1.Fragment)
			{
				RequestTableEntry value;
				// In capture mode a response with a read-implicit payload is processed even
				// without a matching cyclic entry. In that case value stays null, and
				// CheckCyclicState ignores null.
				if (responsePacket.Ethernet.IpV4.Udp.Rpc.PnioCmImplicitRead != null && (cyclicRequests.TryGetRpcEntry(rpcDatagram.SequenceNum, out value) || Settings.IsCapture))
				{
					ProcessCyclicRequest(responsePacket, value, isOnDemand: false);
					CheckCyclicState(value);
				}
				CheckOnDemandState(responsePacket, scannerDevice);
			}
		}

		/// <summary>
		/// The cyclic table is searched first, so a sequence number found in both tables only feeds
		/// the cyclic entry. A packet that matches neither table is returned unchanged.
		/// </summary>
		private Packet ProcessFragments(Packet packet)
		{
			RpcDatagram rpcDatagram = packet.RpcDatagram();
			Packet result = packet;
			RequestTableEntry cyclicEntry;
			if (cyclicRequests.TryGetRpcEntry(rpcDatagram.SequenceNum, out cyclicEntry))
			{
				result = ProcessEntry(packet, rpcDatagram, cyclicEntry);
			}
			else
			{
				RequestTableEntry onDemandEntry;
				if (onDemandRequests.TryGetRpcEntry(rpcDatagram.SequenceNum, out onDemandEntry))
				{
					result = ProcessEntry(packet, rpcDatagram, onDemandEntry);
				}
			}
			return result;
		}

		/// <summary>
		/// A non-last fragment that asks for an acknowledgement (NoFack clear) is stored and
		/// acknowledged, unless its FragmentNum equals the last stored one, in which case the
		/// repeat is skipped. A last or unfragmented datagram is stored and all stored responses
		/// are merged. Example: fragments 0, 1 and 2 (last) give ack, ack, then a merged packet,
		/// and a second copy of 1 is ignored. Non-last fragments with NoFack set are returned
		/// unchanged.
		/// </summary>
		private Packet ProcessEntry(Packet packet, RpcDatagram rpc, RequestTableEntry currentEntry)
		{
			Packet result = packet;
			RpcDatagram rpcDatagram = null;
			Packet lastResponsePacket = currentEntry.ResponsePackets.LastOrDefault();
			if (lastResponsePacket != null)
			{
				rpcDatagram = lastResponsePacket.RpcDatagram();
			}
			if (rpc.Flags1.Fragment && !rpc.Flags1.LastFragment && !rpc.Flags1.NoFack && (rpcDatagram == null || rpcDatagram.FragmentNum != rpc.FragmentNum))
			{
				currentEntry.AddResponsePacket(packet);
				SendNextFragmentRequest(currentEntry);
			}
			else if (rpc.Flags1.LastFragment || !rpc.Flags1.Fragment)
			{
				currentEntry.AddResponsePacket(packet);
				currentEntry.MergeFragments();
				result = currentEntry.MergedFragmentsPacket;
			}
			return result;
		}

		/// <summary>
		/// Stops the timer and drops the pending entries of both tables. Requests parked for EPM
		/// lookups are kept.
		/// </summary>
		public void Refresh()
		{
			readImplTimer.Stop();
			cyclicRequests.Clear();
			onDemandRequests.Clear();
		}

		private void ProcessCyclicRequest(Packet packet, RequestTableEntry cyclicRequest, bool isOnDemand)
		{
			recordProcessor.Process(packet, cyclicRequest, isOnDemand);
		}

		/// <summary>
		/// Does nothing for a null entry. Only while IsActive does removing the last entry stop the
		/// timer and notify. Otherwise the timer is reset, so the timeout restarts after every
		/// response.
		/// </summary>
		private void CheckCyclicState(RequestTableEntry cyclicRequest)
		{
			if (cyclicRequest != null)
			{
				cyclicRequests.Remove(cyclicRequest);
				if (IsActive)
				{
					if (!cyclicRequests.Any())
					{
						readImplTimer.Stop();
						NotifyCommunicationFinished();
					}
					else
					{
						readImplTimer.Reset();
					}
				}
			}
		}

		/// <summary>
		/// The entry is removed before processing. It is processed with isOnDemand set, its
		/// Response is captured to TracePath when Trace is set, and then Response goes to the
		/// callback, if one exists.
		/// </summary>
		private void CheckOnDemandState(Packet packet, IScannerDevice device)
		{
			RequestTableEntry value;
			RpcDatagram rpc = packet.RpcDatagram();
			if (onDemandRequests.TryGetRpcEntry(rpc.SequenceNum, out value))
			{
				onDemandRequests.Remove(value);
				ProcessCyclicRequest(packet, value, isOnDemand: true);
				if (value.Trace)
				{
					Utilities.CaptureController.CaptureResponsePacket(value.Response, value.Parameters.TracePath);
				}
				value.Callback?.Invoke(value.Response);
			}
		}

		/// <summary>
		/// Quietly does nothing if communication is impossible, the local MAC is empty or the
		/// device has no EPM entry. A known device instance is written into the cached EPM entry's
		/// object UUID, which changes that stored entry. The request goes to the cyclic table and
		/// the normal buffer.
		/// </summary>
		public void SendReadImplicitRequest(IScannerRecordParameters parameters)
		{
			EpmTableEntry value = null;
			IScannerDevice device = parameters.Device;
			if (device.IsCommunicationPossible())
			{
				string macAddress = DataManager.MacAddress;
				if (!string.IsNullOrEmpty(macAddress))
				{
					string dscIpAddress = GetDscIpAddress(device);
					if (DataManager.EpmTable.TryGetEntry(device, out value))
					{
						PnioReadImplicitLayer readImplicitLayer = LayerBuilder.BuildReadImplicitLayer(parameters.Api, parameters.Slot, parameters.Subslot, parameters.Index, parameters.DataLength, null);
						if (DataManager.DeviceInstanceTable.TryGetEntry(device, out var deviceInstance))
						{
							value.ObjectUuid.SetInstanceId(deviceInstance.InstanceIdHigh, deviceInstance.InstanceIdLow);
						}
						Packet packet = BuildReadImplicitPacket(macAddress, dscIpAddress, device.RoutingGatewayMac, device.IpAddress, value.ObjectUuid, value.InterfaceUuid, value.TargetPort, readImplicitLayer, value.Endianity);
						RequestTableEntry requestTableEntry = new RequestTableEntry(packet, parameters);
						cyclicRequests.Add(requestTableEntry);
						Utilities.Communication.NormalBuffer.Enqueue(packet);
					}
				}
			}
		}

		/// <summary>
		/// Builds a FACK from the last request's addresses, ports, UUIDs and byte order. The FACK
		/// echoes the last response's serial low, fragment number and sequence number. On-demand
		/// transfers reset the batch timer here too.
		/// </summary>
		private void SendNextFragmentRequest(RequestTableEntry entry)
		{
			Packet lastRequestPacket = entry.RequestPackets.Last();
			Packet lastResponsePacket = entry.ResponsePackets.Last();
			PcapDotNet.Packets.Ethernet.EthernetDatagram ethernet = lastRequestPacket.Ethernet;
			IpV4Datagram ipV4Datagram = lastRequestPacket.IpV4Datagram();
			UdpDatagram udp = ipV4Datagram.Udp;
			RpcDatagram rpc = udp.Rpc;
			RpcDatagram rpcDatagram = lastResponsePacket.RpcDatagram();
			ushort serialLow = rpcDatagram.SerialLow;
			ushort fragmentNum = rpcDatagram.FragmentNum;
			uint sequenceNum = rpcDatagram.SequenceNum;
			Endianity endianity = (rpc.DataRepresentation.IntegerRepresentation == RpcByteOrder.BigEndian) ? Endianity.Big : Endianity.Small;
			Packet ackPacket = BuildReadImplicitPacketAck(ethernet.Source.ToString(), ipV4Datagram.Source.ToString(), ethernet.Destination.ToString(), ipV4Datagram.Destination.ToString(), rpc.ObjectUuid, rpc.Interface, udp.DestinationPort, endianity, fragmentNum, sequenceNum, serialLow);
			entry.AddRequestPacket(ackPacket);
			Utilities.Communication.NormalBuffer.Enqueue(ackPacket);
			readImplTimer.Reset();
		}

		/// <summary>
		/// Sets IsActive and clears the cyclic table before queuing. It skips devices that fail the
		/// filter and, with devicesOnly, controller-like devices. Each remaining device gets one
		/// request for API 0, or one request per API entry, all with the same slot and subslot. If
		/// nothing is queued, it notifies at once instead of starting the timer.
		/// </summary>
		public void SendReadImplicitRequests(CommunicationFilter communicationFilter, ushort recordIndex, bool devicesOnly = true, bool api0Only = false)
		{
			IsActive = true;
			cyclicRequests.Clear();
			if (!string.IsNullOrEmpty(DataManager.MacAddress))
			{
				foreach (IScannerDevice item in DataManager.Devices.ToList())
				{
					if (!communicationFilter(item) || (devicesOnly && item.InterfaceRole.IsHandledLikeController()))
					{
						continue;
					}
					ushort slotIndex = GetSlotIndex(item);
					ushort subslotIndex = GetSubslotIndex(item);
					if (api0Only)
					{
						RecordParameters parameters = new RecordParameters(item, 0u, slotIndex, subslotIndex, recordIndex);
						SendReadImplicitRequest(parameters);
						continue;
					}
					foreach (IScannerApiEntry scannerApiEntry in item.ScannerApiEntries)
					{
						RecordParameters apiParameters = new RecordParameters(item, scannerApiEntry.Api, slotIndex, subslotIndex, recordIndex);
						SendReadImplicitRequest(apiParameters);
					}
				}
			}
			if (cyclicRequests.Any())
			{
				readImplTimer.Start();
			}
			else
			{
				NotifyCommunicationFinished();
			}
		}

		/// <summary>
		/// Sends at most one API-0 request per device, for the first port that passes
		/// isValidForPort. Record index 63553 skips every device, so the call finishes at once. The
		/// subslot is SubslotNumber when that is nonzero, otherwise PortIfIndex + 32768; for
		/// example, PortIfIndex 1 gives 32769.
		/// </summary>
		public void SendPortReadImplicitRequests(CommunicationFilter communicationFilter, ushort recordIndex, bool devicesOnly, Predicate<IScannerPort> isValidForPort)
		{
			IsActive = true;
			cyclicRequests.Clear();
			string macAddress = DataManager.MacAddress;
			bool noPortRequestYet = true;
			if (!string.IsNullOrEmpty(macAddress))
			{
				foreach (IScannerDevice item in DataManager.Devices.ToList())
				{
					if (!communicationFilter(item) || recordIndex == 63553 || (devicesOnly && item.InterfaceRole.IsHandledLikeController()))
					{
						continue;
					}
					// The flag is reset for each device, so every device can still get its own
					// port request.
					noPortRequestYet = true;
					foreach (IScannerPort scannerPort in item.ScannerPorts)
					{
						if (noPortRequestYet && isValidForPort(scannerPort))
						{
							noPortRequestYet = false;
							ushort subslot = (ushort)((scannerPort.SubslotNumber != 0) ? scannerPort.SubslotNumber : (scannerPort.PortIfIndex + 32768));
							ushort slot = GetSlotIndex(item);
							RecordParameters parameters = new RecordParameters(item, 0u, slot, subslot, recordIndex);
							SendReadImplicitRequest(parameters);
						}
					}
				}
			}
			if (cyclicRequests.Any())
			{
				readImplTimer.Start();
			}
			else
			{
				NotifyCommunicationFinished();
			}
		}

		/// <summary>
		/// With ForceRefresh, the cached EPM entry is removed first, which forces a new lookup.
		/// Without an entry, the parameters are parked and a lookup is sent that calls
		/// StartReadImplicit when it completes.
		/// </summary>
		public void SendReadImplicitRequestWithEpmCheck(IScannerRecordParameters parameters)
		{
			EpmTableEntry value;
			if (DataManager.EpmTable.TryGetEntry(parameters.Device, out value) && parameters.ForceRefresh)
			{
				DataManager.EpmTable.Remove(value);
			}
			if (!DataManager.EpmTable.TryGetEntry(parameters.Device, out value))
			{
				implicitReadRequests.Add(parameters);
				epmProcessor.SendOnDemandLookupRequest(parameters.Device, StartReadImplicit);
			}
			else
			{
				SendOnDemandReadImplicitRequest(parameters);
			}
		}

		/// <summary>
		/// Parked requests are matched by comparing the lookup response's source MAC with the
		/// device gateway MAC. The ToList snapshot allows removal inside the loop, and every parked
		/// request for that device is sent.
		/// </summary>
		private void StartReadImplicit(ScannerResponse scannerResponse)
		{
			string mac = scannerResponse.ResponsePacket.Ethernet.Source.ToString();
			foreach (IScannerRecordParameters item in implicitReadRequests.Where((IScannerRecordParameters p) => p.Device.RoutingGatewayMac == mac).ToList())
			{
				implicitReadRequests.Remove(item);
				SendOnDemandReadImplicitRequest(item);
			}
		}

		/// <summary>
		/// Same build steps as SendReadImplicitRequest, but without the local MAC check. It uses
		/// the on-demand table and the above-normal buffer, and it starts no timer.
		/// </summary>
		public void SendOnDemandReadImplicitRequest(IScannerRecordParameters parameters)
		{
			EpmTableEntry value = null;
			if (!parameters.Device.IsCommunicationPossible())
			{
				return;
			}
			string dscIpAddress = GetDscIpAddress(parameters.Device);
			if (DataManager.EpmTable.TryGetEntry(parameters.Device, out value))
			{
				PnioReadImplicitLayer readImplicitLayer = LayerBuilder.BuildReadImplicitLayer(parameters.Api, parameters.Slot, parameters.Subslot, parameters.Index, parameters.DataLength, null);
				if (DataManager.DeviceInstanceTable.TryGetEntry(parameters.Device, out var deviceInstance))
				{
					value.ObjectUuid.SetInstanceId(deviceInstance.InstanceIdHigh, deviceInstance.InstanceIdLow);
				}
				Packet packet = BuildReadImplicitPacket(DataManager.MacAddress, dscIpAddress, parameters.Device.RoutingGatewayMac, parameters.Device.IpAddress, value.ObjectUuid, value.InterfaceUuid, value.TargetPort, readImplicitLayer, value.Endianity);
				RequestTableEntry requestTableEntry = new RequestTableEntry(packet, parameters);
				onDemandRequests.Add(requestTableEntry);
				Utilities.Communication.AboveNormalBuffer.Enqueue(packet);
			}
		}

		/// <summary>
		/// After removal, a later response for this entry matches no table, so the callback is not
		/// invoked.
		/// </summary>
		public void DiscardOnDemandCallback(FrameCallback frameCallback)
		{
			RequestTableEntry value;
			if (onDemandRequests.TryGetCallbackEntry(frameCallback, out value))
			{
				onDemandRequests.Remove(value);
			}
		}

		/// <summary>
		/// The UDP source port is DefaultRpcPort and the destination is the port taken from the EPM
		/// entry. The packet carries an RPC request with the read-implicit operation and the record
		/// layer as its payload.
		/// </summary>
		private Packet BuildReadImplicitPacket(string sourceMacAddress, string sourceIpAddress, string targetMacAddress, string targetIpAddress, RpcObjectUuid objectUuid, RpcObjectUuid interfaceUuid, ushort targetPort, PnioReadImplicitLayer readImplicitLayer, Endianity endianity)
		{
			EthernetLayer ethernetLayer = LayerBuilder.BuildEthernetLayer(sourceMacAddress, targetMacAddress);
			IpV4Layer ipV4Layer = LayerBuilder.BuildIpV4Layer(sourceIpAddress, targetIpAddress);
			UdpLayer udpLayer = LayerBuilder.BuildUdpLayer(ScannerSettings.DefaultRpcPort, targetPort);
			RpcLayer rpcLayer = LayerBuilder.BuildRpcLayer(RpcPacketType.Request, objectUuid.Uuid, interfaceUuid.Uuid, "b62ed280-1e55-11b2-0100-080006736828", RpcOperation.DceCOpReadImplicit, 1u, 84, 32, endianity);
			return new PacketBuilder(ethernetLayer, ipV4Layer, udpLayer, rpcLayer, readImplicitLayer).Build(DateTime.Now);
		}

		/// <summary>
		/// Uses the same layer stack as the request, but with a FACK RPC layer and no payload
		/// layer.
		/// </summary>
		private Packet BuildReadImplicitPacketAck(string sourceMacAddress, string sourceIpAddress, string targetMacAddress, string targetIpAddress, RpcObjectUuid objectUuid, RpcObjectUuid interfaceUuid, ushort targetPort, Endianity endianity, ushort fragmentNum, uint sequenceNum, ushort serial)
		{
			EthernetLayer ethernetLayer = LayerBuilder.BuildEthernetLayer(sourceMacAddress, targetMacAddress);
			IpV4Layer ipV4Layer = LayerBuilder.BuildIpV4Layer(sourceIpAddress, targetIpAddress);
			UdpLayer udpLayer = LayerBuilder.BuildUdpLayer(ScannerSettings.DefaultRpcPort, targetPort);
			RpcAckLayer rpcAckLayer = LayerBuilder.BuildRpcAckLayer(RpcPacketType.Fack, objectUuid.Uuid, interfaceUuid.Uuid, "b62ed280-1e55-11b2-0100-080006736828", RpcOperation.DceCOpReadImplicit, 1u, 84, 0, endianity, fragmentNum, sequenceNum, serial);
			return new PacketBuilder(ethernetLayer, ipV4Layer, udpLayer, rpcAckLayer).Build(DateTime.Now);
		}

		/// <summary>
		/// The default slot is 0, or 1 when DeviceID is 786. An existing I&amp;M record
		/// configuration overrides both.
		/// </summary>
		private ushort GetSlotIndex(IScannerDevice device)
		{
			ushort result = (ushort)((device.DeviceID != 786) ? 0 : 1);
			if (device.ScannerImRecordConfiguration != null)
			{
				result = device.ScannerImRecordConfiguration.SlotNumber;
			}
			return result;
		}

		/// <summary>
		/// The default subslot is 1 unless an I&amp;M record configuration supplies one.
		/// </summary>
		private ushort GetSubslotIndex(IScannerDevice device)
		{
			ushort result = 1;
			if (device.ScannerImRecordConfiguration != null)
			{
				result = device.ScannerImRecordConfiguration.SubslotNumber;
			}
			return result;
		}

		/// <summary>
		/// Ends the batch whether or not entries are still pending. Those entries stay in the table
		/// until the next batch or Refresh clears them.
		/// </summary>
		public void ReadImplTimer_Elapsed()
		{
			readImplTimer.Stop();
			NotifyCommunicationFinished();
		}

		/// <summary>
		/// Only the timer is released.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				readImplTimer?.Dispose();
			}
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}
	}
}
