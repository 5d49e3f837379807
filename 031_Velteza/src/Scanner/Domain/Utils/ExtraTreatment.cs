using System.Collections.Generic;

namespace Velteza.Scanner.Domain.Utils
{
    /// <summary>
    /// Devices whose reported ident numbers differ from the ones their GSDML file describes.
    /// A lookup maps the reported number to the one to search for in the file.
    /// </summary>
    public static class ExtraTreatment
    {
        /// <summary>
        /// Device IDs of the devices the program makes itself: this PC (int.MaxValue) and a
        /// detected unmanaged switch (int.MaxValue - 1).
        /// </summary>
        public static readonly List<int> ArtifitialDevices = new List<int> { int.MaxValue, int.MaxValue - 1 };

        /// <summary>
        /// Device ids whose channel numbers ChannelConverter remaps. No device data of this kind is held in this tree.
        /// </summary>
        public static readonly List<int> ChangeChannelNumberDevices = new List<int>();

        /// <summary>
        /// Device id of an IO-Check controller -> the device id its GSDML file is looked up under. No file of this tree holds data of this kind.
        /// </summary>
        public static readonly Dictionary<int, ushort> IoCheckControllersGsdmlDeviceIds = new Dictionary<int, ushort>();

        /// <summary>
        /// Device ids of the stations the IO test supports: those the IO check's own code gives a
        /// device treatment (module templates, module loading, protocol, topology fixes), and the
        /// controllers below.
        /// </summary>
        public static readonly List<int> IoCheckDevices = new List<int> { 769, 770, 773, 774, 783, 786, 787, 788, 793, 794, 4098, 4099 };

        /// <summary>
        /// Device ids of controllers whose on-board IOs the IO test checks: 0x0312, the CPU the OMS
        /// IO check treats as its CPU 1516 (central modules from slot 1).
        /// </summary>
        public static readonly List<int> IoCheckControllers = new List<int> { 0x0312 };

        /// <summary>
        /// Device ids of stations whose last module is a terminator. No device data of this kind is held in this tree.
        /// </summary>
        public static readonly List<int> DevicesWithTerminator = new List<int>();

        /// <summary>
        /// Device ids of stations that hold one module only. No device data of this kind is held in this tree.
        /// </summary>
        public static readonly List<int> OneModuleDevices = new List<int>();

        /// <summary>
        /// Device ids that expect the changed CM initiator object UUID in the AR properties. No device data of this kind is held in this tree.
        /// </summary>
        public static readonly List<int> CmInitiatorUuidChangedDevices = new List<int>();

        /// <summary>
        /// Device ids whose digital data items are reordered. No device data of this kind is held in this tree.
        /// </summary>
        public static readonly List<int> ET200ReorderDevices = new List<int>();

        /// <summary>
        /// Module ident numbers of digital in/out modules. No device data of this kind is held in this tree.
        /// </summary>
        public static readonly List<uint> DioModuleIdentNumbers = new List<uint>();

        /// <summary>
        /// Module ident numbers of modules with half their channels in, half out. No device data of this kind is held in this tree.
        /// </summary>
        public static readonly List<uint> HalfDioModuleIdentNumbers = new List<uint>();

        /// <summary>
        /// Module ident numbers of IO-Link master modules. No device data of this kind is held in this tree.
        /// </summary>
        public static readonly List<uint> IoLinkMasterModuleIdentNumbers = new List<uint>();

        /// <summary>
        /// Module ident numbers of ET 200pro 4 DIO modules. No device data of this kind is held in this tree.
        /// </summary>
        public static readonly List<uint> Et200pro4DIOModuleIdentNumbers = new List<uint>();

        /// <summary>
        /// Module ident numbers of ET 200pro 4 DIO / 4 DO modules. No device data of this kind is held in this tree.
        /// </summary>
        public static readonly List<uint> Et200pro4DIO4DOModuleIdentNumbers = new List<uint>();

        /// <summary>
        /// Module ident numbers of ET 200AL power modules that are not shown. No device data of this kind is held in this tree.
        /// </summary>
        public static readonly List<uint> Et200ALRemovedPowerModules = new List<uint>();

        /// <summary>
        /// Module ident numbers of ET 200AL send modules. No device data of this kind is held in this tree.
        /// </summary>
        public static readonly List<uint> Et200AlSendModuleIdentNumbers = new List<uint>();

        /// <summary>
        /// Module ident numbers whose data items keep their order. No device data of this kind is held in this tree.
        /// </summary>
        public static readonly List<uint> OrderedModuleIdentNumbers = new List<uint>();

        /// <summary>
        /// Module ident numbers of power modules. No device data of this kind is held in this tree.
        /// </summary>
        public static readonly List<uint> PowerModuleIdentNumbers = new List<uint>();

        /// <summary>
        /// Module ident numbers the IO test does not support. No device data of this kind is held in this tree.
        /// </summary>
        public static readonly List<uint> UnsupportedModuleIdentNumbers = new List<uint>();

        /// <summary>
        /// Module ident numbers of HCS heating modules. No device data of this kind is held in this tree.
        /// </summary>
        public static readonly List<uint> HcsHeatingModules = new List<uint>();

        /// <summary>
        /// Module ident numbers of HCS heating modules with 4 channels. No device data of this kind is held in this tree.
        /// </summary>
        public static readonly List<int> HcsHeatingModule4Channel = new List<int>();

        /// <summary>
        /// Module ident numbers of HCS heating modules with 9 channels. No device data of this kind is held in this tree.
        /// </summary>
        public static readonly List<int> HcsHeatingModule9Channel = new List<int>();

        /// <summary>
        /// Module ident numbers of HCS heating modules with 12 channels. No device data of this kind is held in this tree.
        /// </summary>
        public static readonly List<int> HcsHeatingModule12Channel = new List<int>();

        /// <summary>
        /// Module ident numbers of HCS heating modules with 16 channels. No device data of this kind is held in this tree.
        /// </summary>
        public static readonly List<int> HcsHeatingModule16Channel = new List<int>();

        /// <summary>
        /// Module ident numbers of the first module of narrow ET 200eco PN stations (image choice). No device data of this kind is held in this tree.
        /// </summary>
        public static readonly uint[] Et200ecoNarrowModules = new uint[0];

        /// <summary>
        /// Module ident numbers of the first module of 4-wide ET 200eco PN stations (image choice). No device data of this kind is held in this tree.
        /// </summary>
        public static readonly uint[] Et200eco4WideModules = new uint[0];

        /// <summary>
        /// Module ident numbers of the first module of middle-width ET 200eco PN stations (image choice). No device data of this kind is held in this tree.
        /// </summary>
        public static readonly uint[] Et200ecoMiddleModules = new uint[0];

        /// <summary>
        /// Order numbers of controllers with on-board IOs. No device data of this kind is held in this tree.
        /// </summary>
        public static readonly List<string> ControllersWithOnBoardIOsOrderNumbers = new List<string>();

        /// <summary>
        /// Order numbers of ET 200iSP modules with special features. No device data of this kind is held in this tree.
        /// </summary>
        public static readonly List<string> Et200iSpSpecialFeatureModulesOrderNumbers = new List<string>();

        /// <summary>
        /// The part of an order number that marks an ET 200iSP module whose first parameter record is
        /// the watchdog module's. No device data of this kind is held in this tree: it is the NUL
        /// character, which no order number contains.
        /// </summary>
        public static readonly string Et200iSPWatchdogModule = "\0";

        /// <summary>
        /// ET 200S order number -> number of bit data items of the module. No device data of this kind is held in this tree.
        /// </summary>
        private static readonly Dictionary<string, int> Et200SBitDataItems = new Dictionary<string, int>();

        /// <summary>
        /// Returns the device id to look up in the GSDML file for a reported device id.
        /// </summary>
        public static ushort GetDeviceId(ushort deviceId)
        {
            return IoCheckControllersGsdmlDeviceIds.TryGetValue(deviceId, out var gsdmlDeviceId) ? gsdmlDeviceId : deviceId;
        }

        /// <summary>
        /// Returns the number of bit data items of an ET 200S module; 0 for an unknown order number.
        /// </summary>
        public static int GetEt200SBitDataItems(string orderNumber)
        {
            return orderNumber != null && Et200SBitDataItems.TryGetValue(orderNumber, out var count) ? count : 0;
        }

        /// <summary>
        /// (vendor id, device id, reported module ident number) -> module ident number in the GSDML file.
        /// </summary>
        private static readonly Dictionary<(uint, uint, uint), uint> ModuleIdentNumberReplacements = new Dictionary<(uint, uint, uint), uint>();

        /// <summary>
        /// (vendor id, device id, reported module ident number, reported submodule ident number) -> submodule ident number in the GSDML file.
        /// </summary>
        private static readonly Dictionary<(uint, uint, uint, uint), uint> SubmoduleIdentNumberReplacements = new Dictionary<(uint, uint, uint, uint), uint>();

        /// <summary>
        /// Returns the module ident number to look up in the GSDML file of the device.
        /// </summary>
        public static uint ReplaceModuleIdentNumber(uint vendorId, uint deviceId, uint moduleIdentNumber)
        {
            return ModuleIdentNumberReplacements.TryGetValue((vendorId, deviceId, moduleIdentNumber), out var replacement)
                ? replacement
                : moduleIdentNumber;
        }

        /// <summary>
        /// Returns the submodule ident number to look up in the GSDML file of the device.
        /// </summary>
        public static uint ReplaceSubmoduleIdentNumber(uint vendorId, uint deviceId, uint moduleIdentNumber, uint submoduleIdentNumber)
        {
            return SubmoduleIdentNumberReplacements.TryGetValue((vendorId, deviceId, moduleIdentNumber, submoduleIdentNumber), out var replacement)
                ? replacement
                : submoduleIdentNumber;
        }
    }
}
