/*
 * Tracks one PNIO record read or write carried over RPC. Its request and response packets are
 * gathered in a shared ScannerResponse, and CurrentState moves from Connect through Read or Write
 * to Release as responses arrive. The entry is finished on Release, or when its 6000 ms timer
 * elapses. For a large write, GetParameters is called once per fragment; each call slices the next
 * part of the record and advances the index that AllFragmentsFinished checks. ProcessPnioResponse
 * leaves Write only once that index reaches the end. Read responses are merged into one rebuilt
 * packet by MergeFragments.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Utilities.Extensions;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;
using PcapDotNet.Packets;
using PcapDotNet.Packets.Ethernet;
using PcapDotNet.Packets.IpV4;
using PcapDotNet.Packets.PnioCm;
using PcapDotNet.Packets.Rpc;
using PcapDotNet.Packets.Transport;

#endregion

namespace Dorroro.Scanner.DataStructures
{
	public class PnioRecordRequestTableEntry : DataTableEntry, IDisposable
	{
		#region Local Properties

		private ScannerTimer pnioTimer;
		/// <summary>
		/// Offset into the record bytes of the next fragment to send, advanced by GetParameters.
		/// </summary>
		private int currentDataIndex;
		private ushort currentFragment;
		private uint sequenceNumber;
		private int wholePacketLength;
		private bool isFragmented;

		public IScannerRecordParameters Parameters { get; private set; }

		public Packet RequestPacket { get; set; }
		public ScannerResponse Response { get; set; }
		public Packet RecordRequestPacket
		{
			get { return Response.RequestPacket; }
			// Setting does not replace anything: each assignment appends the packet to both
			// ResponsePackets and AllPackets, and the getter reads Response.RequestPacket instead.
			set
			{
				Response.RequestPackets.Add(value);
				Response.AllPackets.Add(value);
			}
		}
		public Packet RecordResponsePacket
		{
			get { return Response.ResponsePacket; }
			set
			{
				Response.ResponsePackets.Add(value);
				Response.AllPackets.Add(value);
			}
		}

		public List<Packet> RequestPackets
		{
			get { return Response.RequestPackets; }
		}
		public List<Packet> ResponsePackets
		{
			get { return Response.ResponsePackets; }
		}
		public List<Packet> AllPackets
		{
			get { return Response.AllPackets; }
		}
		public Packet MergedFragmentsPacket
		{
			get { return Response.MergedFragmentsPacket; }
		}

		public RpcOperation Operation { get; private set; }
		public RpcOperation CurrentState { get; private set; }
		public bool IsFinished { get; set; }
		public bool IsTimedOut { get; set; }
		public FrameCallback Callback { get; set; }
		public bool AllFragmentsFinished
		{
			// True when the write was never split, or once every byte up to wholePacketLength has
			// been handed out as a fragment.
			get { return currentDataIndex >= wholePacketLength || !isFragmented; }
		}

		#endregion

		#region Construction

		public PnioRecordRequestTableEntry(IScannerRecordParameters parameters, RpcOperation startState,uint sequenceNumber,Action<Exception> logException)
		   {
			Parameters = parameters;
			Callback = parameters.FrameCallback;
			Response = new ScannerResponse();
			pnioTimer = new ScannerTimer(6000, PnioTimer_Elapsed, logException);
			pnioTimer.Start();
			CurrentState = startState;
			currentDataIndex = 0;
			currentFragment = 0;
			this.sequenceNumber = sequenceNumber;
			IsFinished = parameters.IsFinished;
		}

		#endregion

		#region Public Methods

		public void AddRequestPacket(Packet requestPacket)
		{
			// Only the first request is kept as RequestPacket; later ones go only into the lists.
			if (RequestPacket == null)
			{
				RequestPacket = requestPacket;
			}

			RpcDatagram rpcDatagram = requestPacket.RpcDatagram();

			// Only Read and Write requests count as record packets; Connect and Release packets
			// are still kept in AllPackets. Contains skips a packet that was added before.
			if (rpcDatagram.OpNum == RpcOperation.Read || rpcDatagram.OpNum == RpcOperation.Write)
			{
				if (!RequestPackets.Contains(requestPacket))
					RequestPackets.Add(requestPacket);
			}
			if (!AllPackets.Contains(requestPacket))
				AllPackets.Add(requestPacket);
		}

		public void AddResponsePacket(Packet responsePacket)
		{
			RpcDatagram rpcDatagram = responsePacket.RpcDatagram();

			if (rpcDatagram.OpNum == RpcOperation.Read || rpcDatagram.OpNum == RpcOperation.Write)
			{
				if (!ResponsePackets.Contains(responsePacket))
					ResponsePackets.Add(responsePacket);
			}
			if (!AllPackets.Contains(responsePacket))
				AllPackets.Add(responsePacket);
		}

		public void ProcessPnioResponse(Packet packet)
		{
			RpcOperation opNum = packet.RpcDatagram().OpNum;

			switch (opNum)
			{
				case RpcOperation.Connect:
					// After Connect, the next step is chosen from the requested record operation.
					CurrentState = Parameters.Operation == RecordOperation.Read ? RpcOperation.Read : RpcOperation.Write;
					break;
				case RpcOperation.Read:
					CurrentState = RpcOperation.Release;
					MergeFragments(RpcOperation.Read);
					// IsFinished takes the KeepConnection value here, so with KeepConnection false
					// the entry stays open to go through Release.
					IsFinished = Parameters.KeepConnection;
					break;
				case RpcOperation.Write:
					// Write responses to earlier fragments leave the state at Write; only the
					// response that arrives after the last fragment has been handed out moves on.
					if (AllFragmentsFinished)
					{
						CurrentState = RpcOperation.Release;
						Response.MergedFragmentsPacket = ResponsePackets.LastOrDefault();
						IsFinished = Parameters.KeepConnection;
					}
					break;
				case RpcOperation.Release:
					IsFinished = true;
					break;
				default:
					// Any other operation number in a response is rejected with an exception.
					throw new InvalidEnumArgumentException("packet", (int)opNum, typeof(RpcOperation));
			}
		}

		public void MergeFragments(RpcOperation operation)
		{
			// Several responses mean the read answer came in fragments. Their RPC payloads are
			// concatenated in arrival order, for example 1350 + 1350 + 300 bytes giving 3000
			// bytes. The addresses, UUIDs, port and byte order of the first fragment are then used
			// to rebuild a single packet. The length passed on is the payload length plus 84.
			if (ResponsePackets.Count > 1)
			{//there are fragments
				Packet firstPacket = ResponsePackets.FirstOrDefault();

				List<byte> data = new List<byte>();

				foreach (var packet in ResponsePackets)
				{
					RpcDatagram rpc = packet.RpcDatagram();
					data.AddRange(rpc.Payload);
				}

				int length = data.Count;
				UdpDatagram udpDatagram = firstPacket.UdpDatagram();
				RpcDatagram rpcDatagram = udpDatagram.Rpc;
				PnioMergedRpcPacketLayer mergedPacketLayer = LayerBuilder.BuildMergedReadImplicitLayer(data);
				Endianity endianity = rpcDatagram.DataRepresentation.IntegerRepresentation == RpcByteOrder.BigEndian ? Endianity.Big : Endianity.Small;
				Response.MergedFragmentsPacket = BuildReadPacket(firstPacket.SourceMacAddress(),
																	firstPacket.SourceIpAddress(),
																	firstPacket.DestinationMacAddress(),
																	firstPacket.DestinationIpAddress(),
																	rpcDatagram.ObjectUuid,
																	rpcDatagram.Interface,
																	udpDatagram.SourcePort,
																	mergedPacketLayer,
																	endianity,
																	(ushort)(length + 84),
																	operation);
			}
			else
			{
				// A single response is used as it is; with no responses this stores null.
				Response.MergedFragmentsPacket = ResponsePackets.LastOrDefault();
			}
		}

		private Packet BuildReadPacket(string sourceMacAddress, string sourceIpAddress, string targetMacAddress, string targetIpAddress, RpcObjectUuid objectUuid, RpcObjectUuid interfaceUuid, ushort sourcePort, PnioMergedRpcPacketLayer mergedPacketLayer, Endianity endianity, ushort dataLength, RpcOperation operation)
		{
			EthernetLayer ethernetLayer = LayerBuilder.BuildEthernetLayer(sourceMacAddress, targetMacAddress);
			IpV4Layer ipV4Layer = LayerBuilder.BuildIpV4Layer(sourceIpAddress, targetIpAddress);
			// The rebuilt packet is addressed from the first fragment's source port to
			// ScannerSettings.DefaultRpcPort, and the RPC header is built as a Response.
			UdpLayer udpLayer = LayerBuilder.BuildUdpLayer(sourcePort, ScannerSettings.DefaultRpcPort);
			RpcLayer rpcLayer = LayerBuilder.BuildRpcLayer(RpcPacketType.Response,
															objectUuid.Uuid,
															interfaceUuid.Uuid,
															"83d0a51e-97ff-4fba-a063-138435bf76ad",
															operation,
															1, dataLength, 32, endianity);

			return new PacketBuilder(ethernetLayer, ipV4Layer, udpLayer, rpcLayer, mergedPacketLayer).Build(DateTime.Now);
		}

		public void StartTimer()
		{
			pnioTimer?.Start();
		}

		public void RestartTimer()
		{
			pnioTimer?.Reset();
		}

		public void StopTimer()
		{
			// The timer is disposed and cleared, so StartTimer and RestartTimer do nothing after
			// this call.
			pnioTimer?.Stop();
			pnioTimer?.Dispose();
			pnioTimer = null;
		}

		#endregion

		#region Events

		public event EventHandler<EventArgs> TimerElapsed;

		#endregion

		#region Private Methods

		private void PnioTimer_Elapsed()
		{
			// A timeout ends the exchange: the entry is marked as finished, in Release and timed
			// out before the event is raised.
			CurrentState = RpcOperation.Release;
			IsFinished = true;
			IsTimedOut = true;
			NotifyFinished();
		}

		private void NotifyFinished()
		{
			TimerElapsed?.Invoke(this, new EventArgs());
		}

		private void Dispose(bool disposing)
		{
			if (disposing)
			{
				pnioTimer?.Dispose();
			}
		}

		public void Dispose()
		{
			// Do not change this code. Put clean-up code in 'Dispose(bool disposing)' method
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}
		#endregion

		public IScannerRecordParameters GetParameters(byte[] arLayerBytes)
		{
			// A record that is not being written in the Write state, or that is 1350 bytes or
			// less, is returned unchanged as the stored Parameters.
			IScannerRecordParameters result = Parameters;

			// Recorded on every call so that AllFragmentsFinished compares the offset with the
			// current record length.
			wholePacketLength = arLayerBytes.Length;

			if (CurrentState == RpcOperation.Write &&
				Parameters.Operation == RecordOperation.Write &&
				arLayerBytes.Length > 1350)
			{
				isFragmented = true;

				int leftData = arLayerBytes.Length - currentDataIndex;
				// Each fragment takes at most 1350 bytes. A 3000-byte record gives fragments of
				// 1350, 1350 and 300 bytes over three calls, with the offset at 1350, 2700 and
				// 3000.
				int no_of_bytes = (leftData > 1350 ? 1350 : leftData);
				byte[] fragmentLayerBytes = arLayerBytes.Skip(currentDataIndex).Take(no_of_bytes).ToArray();
				result = new RecordParameters(Parameters.Device, Parameters.Api, Parameters.Slot, Parameters.Subslot, Parameters.Index, Parameters.TracePath, Parameters.FrameCallback, fragmentLayerBytes, Parameters.KeepConnection, Parameters.WaitForFack, Parameters.ArUuid);
				result.IsFragment = true;
				result.FragmentNumber = currentFragment;
				// FragmentNumber and SerialNumber both take the current count before it is
				// incremented, so the first fragment is 0. The serial number is truncated to a
				// byte.
				result.SerialNumber = (byte)currentFragment++;
				result.SequenceNumber = sequenceNumber;
				currentDataIndex += fragmentLayerBytes.Length;
				if (Parameters.WaitForFack)
				{
					// With WaitForFack, fragments before the last one leave NoFack unset; the last
					// fragment carries NoFack and LastFragment.
					result.Flags1 = currentDataIndex < arLayerBytes.Length ? (byte)(DceRpcFlags1.Idempotent | DceRpcFlags1.Fragment) : (byte)(DceRpcFlags1.Idempotent | DceRpcFlags1.NoFack | DceRpcFlags1.Fragment | DceRpcFlags1.LastFragment);
				}
				else
				{
					// Without WaitForFack, every fragment carries NoFack, and only the final one
					// adds LastFragment.
					result.Flags1 = currentDataIndex < arLayerBytes.Length ? (byte)(DceRpcFlags1.Idempotent | DceRpcFlags1.NoFack | DceRpcFlags1.Fragment) : (byte)(DceRpcFlags1.Idempotent | DceRpcFlags1.NoFack | DceRpcFlags1.Fragment | DceRpcFlags1.LastFragment);
				}
			}

			return result;
		}
	}
}
