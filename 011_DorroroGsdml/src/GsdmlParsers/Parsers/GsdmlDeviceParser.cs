/*
 * Assembles one device record from the parsed profile: identity, function family, graphics and
 * order numbers come from the profile, while path, add-on flag, date and device name come from the
 * file name.
 */
using Dorroro.Gsdml.Extensions;
using Dorroro.Gsdml.GsdmlParsers.Domain;
using Dorroro.Gsdml.Interfaces;
using Dorroro.IoModuleRanges;

namespace Dorroro.Gsdml.GsdmlParsers.Parsers;

public class GsdmlDeviceParser : GsdmlParserBase
{
  public GsdmlDeviceParser(IGsdmlParserData data, RangeParser rangeParser)
    : base(data, rangeParser) { }

  /// <summary>
  /// The given parser is handed on to the new device, along with the shared data and range parser.
  /// </summary>
  public IGsdmlDevice GetDevice(GsdmlParser parser)
  {
    var i = Data.Profile.GetDeviceIdentity();
    var f = Data.Profile.GetDeviceFunction();
    var gp = Data.Profile.GetGraphics();
    var onl = Data.Profile.GetOrderNumbers();

    // Vendor and device IDs are kept both as read and in unsigned form.
    return new GsdmlDevice(Data, parser, RangeParser)
    {
      VendorId = i.VendorId,
      DeviceId = i.DeviceId,
      VendorIdUInt = i.VendorId.ParseModuleIdentNumber(),
      DeviceIdUInt = i.DeviceId.ParseModuleIdentNumber(),
      InfoTextId = i.InfoText.TextId,
      VendorName = i.VendorName.Value,
      GraphicsList = gp.ConvertGraphicList(),
      DeviceImage = gp.GetDefaultGraphicPath(),
      OrderNumbers = onl.ConvertOrderNumbers(),
      MainFamily = f.MainFamily,
      ProductFamily = f.ProductFamily,
      FileName = Data.FileName.FilePath,
      IsAddOn = Data.FileName.IsAddon(),
      FileDate = Data.FileName.GetGsdmlDateTime(),
      DeviceName = Data.FileName.GetGsdmlDeviceName()
    };
  }
}
