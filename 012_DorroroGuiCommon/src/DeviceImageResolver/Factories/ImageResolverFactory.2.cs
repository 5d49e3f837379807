/*
 * Builds the fixed chain of image resolvers that DeviceImageSourceConverter calls for each device,
 * with images taken from the DeviceImages resource dictionary that the converter loads once.
 * Create starts from a UseDeviceImageResolver head, appends resolvers one after another through
 * RegisterNextResolver and ends with UseModuleImageResolver and EndImageResolver. Each appended
 * resolver pairs one image with one test: device type, role, device ID, or device ID plus vendor
 * ID with an optional order ID, port count, first-module ident number or device type. GetImage
 * turns each resource key into the image object, or null when the dictionary has no such key.
 */
namespace Dorroro.Gui.Common.DeviceImageResolver.Factories
{
    using System.Windows;

    using Dorroro.Domain;
    using Dorroro.Gui.Common.DeviceImageResolver.Domain;
    using Dorroro.Gui.Common.DeviceImageResolver.Resolvers;
    using Dorroro.Utilities;

    /// <summary>
    /// Creates the image resolver.
    /// </summary>
    public class ImageResolverFactory
    {
        /// <summary>
        /// Creates the specified images.
        /// </summary>
        /// <param name="images">The images.</param>
        /// <returns>The head of the image resolver chain.</returns>
        public IImageResolver Create(ResourceDictionary images)
        {
            // Passed as the vendor ID to every Resource-prefixed resolver below, and those
            // resolvers test ManufacturerID against it together with DeviceID. A device whose
            // DeviceID matches but whose ManufacturerID differs therefore passes none of them and
            // goes on to UseModuleImageResolver and EndImageResolver. The first three DeviceID
            // entries take no vendor ID and ignore ManufacturerID.
            const int siemensVendorId = 42;

            // This first resolver is the object Create returns and the one the converter calls
            // Resolve on, so it is asked before any resolver registered below.
            var imageResolver = new UseDeviceImageResolver();

            // Each call appends one resolver, and the chain follows registration order. Resolvers
            // are run until one gives a valid image, so for a shared device ID the narrower test
            // (order ID, port count, module ident number, device type) has to come before the
            // plain ResourceImageResolver for that ID; moved after it, the narrower test would
            // never be reached. Example for ID 0x0a01: a device with 16 ports gets "X216", and one
            // with 8 ports fails all three port tests and gets "X208_default". The DeviceID
            // entries use int.MaxValue, int.MaxValue - 1 and int.MaxValue - 3, that is 2147483647,
            // 2147483646 and 2147483644. For 0x0306, the four module-ident tests look only at the
            // first module's ident number, and a device with no modules falls to "et200eco".
            // Entries with different IDs do not affect each other, so their order, such as 0x0b05
            // sitting among the 0x0a IDs, changes no result. One key may be registered several
            // times, as "cpu1504" for two order IDs or "hmi" for seven device IDs.
            imageResolver
                .RegisterNextResolver(new DeviceTypeImageResolver(this.GetImage(images, "S7PCImage"), "S7-PC"))
                .RegisterNextResolver(new DeviceTypeImageResolver(this.GetImage(images, "S7PCImage"), "SIMATIC-PC"))
                .RegisterNextResolver(new RoleImageResolver(this.GetImage(images, "GenericDeviceWarningImage"), DeviceRole.Undefined))
                .RegisterNextResolver(new DeviceIdImageResolver(this.GetImage(images, "PCImage"), int.MaxValue))
                .RegisterNextResolver(new DeviceIdImageResolver(this.GetImage(images, "SwitchImage"), int.MaxValue - 1))
                .RegisterNextResolver(new DeviceIdImageResolver(this.GetImage(images, "coupler"), int.MaxValue - 3))
                .RegisterNextResolver(new ResourceImageOrderIdResolver(this.GetImage(images, "s7300withIOs"), (int) 0x0101, siemensVendorId, "6ES7 314-6EH04-0AB0"))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "cpu317"), (int) 0x0101, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "cpu41x"), (int) 0x0102, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "d4x5"), (int) 0x0103, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "im154cpu"), (int) 0x0108, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "im151cpu"), (int) 0x010b, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "s7-1200cpu"), (int) 0x010d, siemensVendorId))
                .RegisterNextResolver(new ResourceImageOrderIdResolver(this.GetImage(images, "cpu1504"), (int) 0x010e, siemensVendorId, "6ES7 615-4DF10-0AB0"))
                .RegisterNextResolver(new ResourceImageOrderIdResolver(this.GetImage(images, "cpu1504"), (int) 0x010e, siemensVendorId, "6ES7 615-7DF10-0AB0"))
                .RegisterNextResolver(new ResourceImagePortCountResolver(this.GetImage(images, "s7-1511cpu"), (int) 0x010e, siemensVendorId, 2))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "s7-1500cpu"), (int) 0x010e, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "s7-1500cpu"), (int) 0x0113, siemensVendorId))
                .RegisterNextResolver(new ResourceImageOrderIdResolver(this.GetImage(images, "cpu1512_f"), (int) 0x0114, siemensVendorId, "6ES7 512-1SK00-0AB0"))
                .RegisterNextResolver(new ResourceImageOrderIdResolver(this.GetImage(images, "cpu1512_f"), (int) 0x0114, siemensVendorId, "6ES7 512-1SK01-0AB0"))
                .RegisterNextResolver(new ResourceImageOrderIdResolver(this.GetImage(images, "cpu1512"), (int) 0x0114, siemensVendorId, "6ES7 512-1DK00-0AB0"))
                .RegisterNextResolver(new ResourceImageOrderIdResolver(this.GetImage(images, "cpu1512"), (int) 0x0114, siemensVendorId, "6ES7 512-1DK01-0AB0"))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "s7-1500cpu"), (int) 0x0114, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "s7-400"), (int) 0x0201, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "cpu_300"), (int) 0x0203, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "cpu_cp"), (int) 0x0206, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "s7_1500_cm15421"), (int) 0x0207, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "im151"), (int) 0x0301, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "im153"), (int) 0x0302, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "et200pro"), (int) 0x0305, siemensVendorId))
                .RegisterNextResolver(new ResourceImageModuleIdentNumberResolver(this.GetImage(images, "et200eco_narrow"), (int) 0x0306, siemensVendorId, ExtraTreatment.Et200ecoNarrowModules))
                .RegisterNextResolver(new ResourceImageModuleIdentNumberResolver(this.GetImage(images, "et200eco_narrow"), (int) 0x0306, siemensVendorId, new[] { 1825u }))
                .RegisterNextResolver(new ResourceImageModuleIdentNumberResolver(this.GetImage(images, "et200eco_4wide"), (int) 0x0306, siemensVendorId, ExtraTreatment.Et200eco4WideModules))
                .RegisterNextResolver(new ResourceImageModuleIdentNumberResolver(this.GetImage(images, "et200eco_middle"), (int) 0x0306, siemensVendorId, ExtraTreatment.Et200ecoMiddleModules))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "et200eco"), (int) 0x0306, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "et200ha"), (int) 0x030f, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "et200mp"), (int) 0x0312, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "et200sp"), (int) 0x0313, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "et200al"), (int) 0x0314, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "buttonPanel"), (int) 0x0401, siemensVendorId))
                .RegisterNextResolver(new ResourceImageOrderIdResolver(this.GetImage(images, "op177b"), (int) 0x0402, siemensVendorId, "6AV6 642-0DC01-1AX0"))
                .RegisterNextResolver(new ResourceImageOrderIdResolver(this.GetImage(images, "mp37712key"), (int) 0x0402, siemensVendorId, "6AV6 644-0BA01-2AX1"))
                .RegisterNextResolver(new ResourceImageOrderIdResolver(this.GetImage(images, "mp37715touch"), (int) 0x0402, siemensVendorId, "6AV6 644-0AB01-2AX0"))
                .RegisterNextResolver(new ResourceImageOrderIdResolver(this.GetImage(images, "mp37715touch"), (int) 0x0402, siemensVendorId, "6AV6 644-1AB01-2AX0"))
                .RegisterNextResolver(new ResourceImageOrderIdResolver(this.GetImage(images, "mp37715touch"), (int) 0x0402, siemensVendorId, "6AV6 644-2AB01-2AX0"))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "hmi"), (int) 0x0402, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "hmi"), (int) 0x0403, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "hmi"), (int) 0x0407, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "hmi"), (int) 0x040b, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "hmi"), (int) 0x040c, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "hmi"), (int) 0x040d, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "hmi"), (int) 0x040e, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "hmimobile2"), (int) 0x0411, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "hmimobile"), (int) 0x0412, siemensVendorId))
                .RegisterNextResolver(new ResourceImagePortCountResolver(this.GetImage(images, "s7-cu310"), (int) 0x0501, siemensVendorId, 2))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "cu320"), (int) 0x0501, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "g130_g150"), (int) 0x0504, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "gm150"), (int) 0x0505, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "gl150"), (int) 0x0509, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "dc_master"), (int) 0x050a, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "sl150"), (int) 0x050b, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "cu305"), (int) 0x050e, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "cu230p"), (int) 0x050f, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "g120c"), (int) 0x0510, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "cu240e"), (int) 0x0511, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "cu240d"), (int) 0x0512, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "g120e"), (int) 0x0513, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "ie_pb_link"), (int) 0x0601, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "iwlan"), (int) 0x0602, siemensVendorId))
                .RegisterNextResolver(new ResourceImageOrderIdResolver(this.GetImage(images, "pn_pn_coupler"), (int) 0x0604, siemensVendorId, "6ES7 158-3AD10-0XA0"))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "pn_pn_coupler"), (int) 0x0604, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "cfu"), (int) 0x060d, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "cfu"), (int) 0x060f, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "encoder"), (int) 0x0801, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "sirius"), (int) 0x0901, siemensVendorId))
// ReSharper disable once StringLiteralTypo
                .RegisterNextResolver(new ResourceImageOrderIdResolver(this.GetImage(images, "X204"), (int) 0x0a01, siemensVendorId, "6GK5 204-0BA00-2BF2"))
                .RegisterNextResolver(new ResourceImagePortCountResolver(this.GetImage(images, "X204"), (int) 0x0a01, siemensVendorId, 4))
                .RegisterNextResolver(new ResourceImagePortCountResolver(this.GetImage(images, "X216"), (int) 0x0a01, siemensVendorId, 16))
                .RegisterNextResolver(new ResourceImagePortCountResolver(this.GetImage(images, "X224"), (int) 0x0a01, siemensVendorId, 24))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "X208_default"), (int) 0x0a01, siemensVendorId))
// ReSharper disable once StringLiteralTypo
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "scalanceS600"), (int) 0x0a02, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "W700"), (int) 0x0a03, siemensVendorId))
                .RegisterNextResolver(new ResourceImageOrderIdResolver(this.GetImage(images, "scalancex300old1"), (int) 0x0a04, siemensVendorId, "6GK5 307-2FD00-1EA3"))
                .RegisterNextResolver(new ResourceImageOrderIdResolver(this.GetImage(images, "scalancex300old2"), (int) 0x0a04, siemensVendorId, "6GK5 306-1BF00-2AA3"))
                .RegisterNextResolver(new ResourceImageOrderIdResolver(this.GetImage(images, "scalancex300old3"), (int) 0x0a04, siemensVendorId, "6GK5 324-4GG00-2ER2"))
                .RegisterNextResolver(new ResourceImagePortCountResolver(this.GetImage(images, "X320"), (int) 0x0a04, siemensVendorId, 20))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "X310_default"), (int) 0x0a04, siemensVendorId))
                .RegisterNextResolver(new ResourceImagePortCountResolver(this.GetImage(images, "S615"), (int) 0x0a06, siemensVendorId, 5))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "scalanceXB208"), (int) 0x0a06, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "scalancexp200old"), (int) 0x0a07, siemensVendorId))
                .RegisterNextResolver(new ResourceImageOrderIdResolver(this.GetImage(images, "scalancex400old1"), (int) 0x0a08, siemensVendorId, "6GK5 408-2FD00-2AA2"))
                .RegisterNextResolver(new ResourceImageOrderIdResolver(this.GetImage(images, "scalancex400old2"), (int) 0x0a08, siemensVendorId, "6GK5 414-3FC00-2AA2"))
                .RegisterNextResolver(new ResourceImageDeviceTypeResolver(this.GetImage(images, "X400"), (int) 0x0a08, siemensVendorId, "SCALANCE X-400"))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "scalancexp200old"), (int) 0x0a08, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "scalanceM800"), (int) 0x0a09, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "X500"), (int) 0x0a0a, siemensVendorId))
                .RegisterNextResolver(new ResourceImageOrderIdResolver(this.GetImage(images, "XC206"), (int) 0x0a0b, siemensVendorId, "6GK5 206-2BS00-2AC2"))
                .RegisterNextResolver(new ResourceImageOrderIdResolver(this.GetImage(images, "XC208"), (int) 0x0a0b, siemensVendorId, "6GK5 208-0BA00-2AC2"))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "sentron"), (int) 0x0b05, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "xf200"), (int) 0x0a0d, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "simaticRf615r"), (int) 0x0c04, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "hcs4300"), (int) 0x1002, siemensVendorId))
                .RegisterNextResolver(new ResourceImageResolver(this.GetImage(images, "hcs4200"), (int) 0x1003, siemensVendorId))
                .RegisterNextResolver(new UseModuleImageResolver())
                .RegisterNextResolver(new EndImageResolver());
            // Returns the head held in imageResolver, not the last RegisterNextResolver result,
            // which is thrown away. The converter keeps this head in a field and reuses it for
            // every later Convert call.
            return imageResolver;
        }

        /// <summary>
        /// Gets the image.
        /// </summary>
        /// <param name="images">The images.</param>
        /// <param name="key">The key.</param>
        /// <returns>The Image or null.</returns>
        private object GetImage(ResourceDictionary images, string key)
        {
            // Checks for the key before indexing, so a key missing from DeviceImages.xaml does not
            // stop the chain from being built.
            if (images.Contains(key))
            {
                // GetImage is called again for every registration, so a key used several times is
                // looked up once per registration.
                return images[key];
            }

            // A missing key leaves the resolver with a null image, and a device it matches
            // resolves to null; the chain does not go on to a later resolver for that device.
            return null;
        }
    }
}
