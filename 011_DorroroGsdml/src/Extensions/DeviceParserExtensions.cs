/*
 * Turns the raw parsed sections of an ISO15745Profile into the library's domain objects: device
 * identity, device function, graphics, order numbers, and parameter value lists with localized
 * text. The identity and function readers return an empty object when their section is absent. The
 * list readers build a new collection on each call from whatever the profile's getters return.
 * Parameter values need a LanguageDictionary from the caller, and GsdmlParserData supplies one
 * from its cached per-culture dictionary.
 */
using Dorroro.Gsdml.GsdmlParsers.Domain;

namespace Dorroro.Gsdml.Extensions
{
    public static class DeviceParserExtensions
    {
        public static DeviceIdentity GetDeviceIdentity(this ISO15745Profile profile)
        {
            var lDeviceIdentityT = profile.GetDeviceIdentityT();
            var lDeviceIdentity = new DeviceIdentity();
            // A missing identity section yields a DeviceIdentity with default property values
            // instead of null.
            if (lDeviceIdentityT != null)
            {
                lDeviceIdentity.VendorId = lDeviceIdentityT.VendorID;

                lDeviceIdentity.DeviceId = lDeviceIdentityT.DeviceID;

                lDeviceIdentity.InfoText = lDeviceIdentityT.InfoText;

                lDeviceIdentity.VendorName = lDeviceIdentityT.VendorName;
            }

            return lDeviceIdentity;
        }

        public static DeviceFunction GetDeviceFunction(this ISO15745Profile profile)
        {
            var lDeviceFunctionT = profile.GetDeviceFunctionT();
            var lDeviceFunction = new DeviceFunction();
            if (lDeviceFunctionT != null)
            {
                // MainFamily is stored as the string name of the parsed value, while ProductFamily
                // is copied as is.
                lDeviceFunction.MainFamily = lDeviceFunctionT.Family.MainFamily.ToString();
                lDeviceFunction.ProductFamily = lDeviceFunctionT.Family.ProductFamily;
            }

            return lDeviceFunction;
        }

        public static GraphicList GetGraphics(this ISO15745Profile profile)
        {
            var lGraphics = new GraphicList();
            foreach (var gs in profile.GetGraphicListT())
            {
                // Each graphic file is stored under its ID in the GraphicList.
                lGraphics.Add(gs.ID, gs.GraphicFile);
            }

            return lGraphics;
        }

        public static OrderNumberList GetOrderNumbers(this ISO15745Profile profile)
        {
            var parsedNumbers = profile.GetOrderNumbersT();
            var numbers = new OrderNumberList();
            foreach (var number in parsedNumbers)
            {
                // OrderNumberList.Add skips values already present, so an order number repeated in
                // the profile appears once.
                numbers.Add(number.Value);
            }

            return numbers;
        }

        public static ParameterValueList GetParameterValueList(this ISO15745Profile profile, LanguageDictionary languageDictionary)
        {
            var lValueItems = profile.GetValueItemT();
            var lParameterValues = new ParameterValueList();
            foreach (var lValueItem in lValueItems)
            {
                var item = new ValueItem
                {
                    ID = lValueItem.ID,
                };

                // Help ids and assignment text ids go through GetLanguageString, which gives an
                // empty string for a null or empty id and returns the id itself when the
                // dictionary has no entry for it.
                var lValueItemHelpId = lValueItem.GetValueItemHelpTextId();
                item.Help = languageDictionary.GetLanguageString(lValueItemHelpId);
                var assigments = lValueItem.GetAssignments();
                foreach (var assignment in assigments)
                {
                    var assignmentItem = new Assignment
                    {
                        Description = languageDictionary.GetLanguageString(assignment.TextId),
                        Value = assignment.Content
                    };
                    item.Assignments.Add(assignmentItem);
                }

                // Items are appended without checking their ID, so duplicate IDs in the profile
                // produce several entries, and ParameterValueList.GetValueItem returns the first
                // of them.
                lParameterValues.Add(item);
            }

            return lParameterValues;
        }
    }
}
