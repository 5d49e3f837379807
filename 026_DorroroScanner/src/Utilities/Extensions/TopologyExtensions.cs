using Dorroro.Domain.Utils;
using Velteza.Scanner.Domain.Interfaces;
using Velteza.Common.Extensions;
using Velteza.Scanner.Domain.Utils;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Dorroro.Scanner.Utilities.Extensions
{
	/// <summary>
	/// Topology extensions class.
	/// </summary>
	public static class TopologyExtensions
	{
		/// <summary>
		/// Finds the first unused device name.
		/// </summary>
		/// <param name="devices">The devices.</param>
		/// <param name="device">The device.</param>
		/// <param name="usedDeviceNames">The used device names.</param>
		/// <returns></returns>
		public static string FindUnusedDeviceName(this List<IScannerDevice> devices, IScannerDevice device, List<string> usedDeviceNames)
		{
			var newDeviceName = "";
			var newStationName = "";
			var sameDeviceTypeCounter = 1;
			// The device type is lowercased and only its first two words are kept, joined by a
			// hyphen. For example, "ET 200SP IM" becomes "et-200sp". A null DeviceType throws
			// here.
			var splittedDeviceType = device.DeviceType.ToLower(CultureInfo.InvariantCulture)
				.Split(' ');
			if (splittedDeviceType.Count() >= 2)
			{
				newDeviceName = splittedDeviceType[0] + " " + splittedDeviceType[1];

			}
			else
			{
				newDeviceName = splittedDeviceType[0];
			}
			newDeviceName = newDeviceName.Replace(" ", "-");

			newStationName = newDeviceName;
			// Names are checked against both the known devices and the names already handed out in
			// this run, so repeated calls in one pass do not collide.
			while ((devices.ContainsDeviceName(newStationName) || usedDeviceNames.Contains(newStationName)))
			{
				// Counter values that are multiples of 10 are skipped. Suffixes therefore run -001
				// to -009, then -011 to -019, and so on. The unsuffixed name is tried first.
				if (sameDeviceTypeCounter % 10 == 0)
					sameDeviceTypeCounter++;
				newStationName = newDeviceName + "-" + sameDeviceTypeCounter.ToString("000");
				sameDeviceTypeCounter++;
			}

			// The name is reserved before conversion, so usedDeviceNames holds unconverted names,
			// which is the same form the loop compares against.
			usedDeviceNames.Add(newStationName);
			newStationName = ScannerDeviceNameConverter.GetNetworkDeviceName(newStationName);

			return newStationName;
		}

		/// <summary>
		/// Validates, that the devices contains the device name.
		/// </summary>
		/// <param name="devices">The devices.</param>
		/// <param name="nameOfStation">The device name to check.</param>
		/// <returns></returns>
		public static bool ContainsDeviceName(this List<IScannerDevice> devices, string nameOfStation)
		{
			// Both top-level stations and their interfaces count as taken, using an exact,
			// case-sensitive comparison.
			var containsInNetworkDeviceList = devices.Any(d => d.NameOfStation == nameOfStation);
			var containsInSubdevices = devices.Any(d => d.ScannerInterfaces.Any(c => c.NameOfStation == nameOfStation));
			return containsInNetworkDeviceList || containsInSubdevices;
		}


		/// <summary>
		/// Finds the first unused ip address.
		/// </summary>
		/// <param name="devices">The devices.</param>
		/// <param name="startingAddress">The starting ip address.</param>
		/// <param name="subnet">The subnet mask.</param>
		/// <param name="usedIpAddresses">The used ip addresses.</param>
		/// <returns></returns>
		public static string FindUnusedIpAddress(this List<IScannerDevice> devices, string startingAddress, string subnet, List<string> usedIpAddresses)
		{
			string freeIpAddress = null;

			if (string.IsNullOrEmpty(startingAddress) || startingAddress == "0.0.0.0")
				startingAddress = "192.168.0.1";
			if (string.IsNullOrEmpty(subnet) || subnet == "0.0.0.0")
				subnet = "255.255.255.0";

			var subnetMask = System.Net.IPAddress.Parse(subnet);

			var ipAddress = System.Net.IPAddress.Parse(startingAddress);
			// The search starts one address after the starting address, so the starting address
			// itself is never returned.
			var newIpAddress = ipAddress.Increment();
			var oldIpAddress = ipAddress;

			// The loop stops at the first free address or on leaving the starting address's
			// subnet. With the default /24 and all addresses taken, the result is null.
			while (newIpAddress.IsInSameSubnet(ipAddress, subnetMask) && string.IsNullOrEmpty(freeIpAddress))
			{
				if (!devices.ContainsIp(newIpAddress.ToString())
					&& !usedIpAddresses.Contains(newIpAddress.ToString())
					&& newIpAddress.Increment().IsInSameSubnet(ipAddress, subnetMask))
				{
					freeIpAddress = newIpAddress.ToString();
				}
				newIpAddress = newIpAddress.Increment();
				if (newIpAddress == oldIpAddress)
				{
					newIpAddress = newIpAddress.Increment();
					oldIpAddress = newIpAddress;
				}
			}
			// Only a found address is reserved, so later calls in the same pass skip it.
			if (!string.IsNullOrEmpty(freeIpAddress))
				usedIpAddresses.Add(freeIpAddress);

			return freeIpAddress;
		}

		/// <summary>
		/// Validates, that the devices contains the ip address.
		/// </summary>
		/// <param name="devices">The devices.</param>
		/// <param name="ip">The ip address to check.</param>
		/// <returns></returns>
		public static bool ContainsIp(this List<IScannerDevice> devices, string ip)
		{
			// An address is taken if any device or any of its interfaces holds it, compared as an
			// exact string.
			var containsInNetworkDeviceList = devices.Where(d => d.IpAddress == ip).Any();
			var containsInSubdevices = devices.Where(d => d.ScannerInterfaces.Any(c => c.IpAddress == ip)).Any();
			return containsInNetworkDeviceList || containsInSubdevices;
		}

		/// <summary>
		/// Validates, that the address is in the same subnet.
		/// </summary>
		/// <param name="address2">The address to check.</param>
		/// <param name="address">The address.</param>
		/// <param name="subnetMask">The subnet mask.</param>
		/// <returns></returns>
		public static bool IsInSameSubnet(this System.Net.IPAddress address2, System.Net.IPAddress address, System.Net.IPAddress subnetMask)
		{
			// Both addresses are masked with the same mask; equal network parts mean the same
			// subnet.
			System.Net.IPAddress network1 = address.GetNetworkAddress(subnetMask);
			System.Net.IPAddress network2 = address2.GetNetworkAddress(subnetMask);

			return network1.Equals(network2);
		}
	}
}
