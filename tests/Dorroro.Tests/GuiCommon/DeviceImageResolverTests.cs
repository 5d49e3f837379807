using Dorroro.Domain;
using Dorroro.Gui.Common.DeviceImageResolver.Domain;
using Dorroro.Gui.Common.DeviceImageResolver.Resolvers;
using Velteza.Scanner.Domain.Utils;
using Xunit;

namespace Dorroro.Tests.GuiCommon
{
    public class DeviceImageResolverTests
    {
        // A piece of ImageResolverFactory's chain in its order (the factory itself reads its
        // pictures from a WPF ResourceDictionary, which Mono has not): the first rule that
        // applies decides.
        private static IImageResolver Chain()
        {
            var head = new ResourceImageStartsWithOrderIdResolver("s7_1500cpu_511_compact", "6ES7511-1C");
            head.RegisterNextResolver(new ResourceImageStartsWithOrderIdResolver("s7_1500cpu_511_513", "6ES7511"))
                .RegisterNextResolver(new DeviceTypeImageResolver("S7PCImage", "SIMATIC-PC"))
                .RegisterNextResolver(new ResourceImageModuleIdentNumberResolver("et200eco_narrow", 774, 42, ExtraTreatment.Et200ecoNarrowModules))
                .RegisterNextResolver(new ResourceImageModuleIdentNumberResolver("et200eco_narrow", 774, 42, new uint[] { 1825u }))
                .RegisterNextResolver(new ResourceImageResolver("et200eco", 774, 42))
                .RegisterNextResolver(new EndImageResolver());
            return head;
        }

        private static Device Device(string orderId, int deviceId = 0, string deviceType = "", string firstModuleIdent = null)
        {
            var device = new Device { DeviceID = deviceId, ManufacturerID = 42, DeviceType = deviceType };
            device.IMRecord = new IMData { OrderID = orderId };
            if (firstModuleIdent != null)
            {
                device.Modules.Add(new Module { ModuleIdentNumber = firstModuleIdent });
            }

            return device;
        }

        [Fact]
        public void ChainPicksTheImageByOrderIdThenDeviceTypeThenDeviceIdAndModule()
        {
            var chain = Chain();

            // The narrower order number prefix comes first; spaces in the device's order number
            // are ignored.
            Assert.Equal("s7_1500cpu_511_compact", chain.Resolve(Device("6ES7 511-1CK00-0AB0")));
            Assert.Equal("s7_1500cpu_511_513", chain.Resolve(Device("6ES7 511-1AK02-0AB0")));
            Assert.Equal("S7PCImage", chain.Resolve(Device("6ES7 647-8BB", deviceType: "simatic-pc")));

            // An ET 200eco whose first module is the narrow one; the tree holds no ET 200eco
            // module lists, so another ET 200eco gets the general picture.
            Assert.Equal("et200eco_narrow", chain.Resolve(Device("6ES7 141", 774, firstModuleIdent: "0x721")));
            Assert.Equal("et200eco", chain.Resolve(Device("6ES7 141", 774, firstModuleIdent: "0x722")));
            Assert.Null(chain.Resolve(Device("6GK5 204", 2561)));
        }
    }
}
