using Dorroro.Gui.Modules.Settings.Localization;
using Xunit;

namespace Dorroro.Tests.GuiCommon
{
    public class SettingsLocalizationTests
    {
        [Fact]
        public void SettingsViewsReadTheirTextsFromTheModulesResourcesAndShowAnUnknownKeyAsItself()
        {
            Assert.Equal("Gsdml manager", LocalizedResources.Default["GsdmlManager"]);
            // A missing key comes back as the key itself, not as null or an exception.
            Assert.Equal("NoSuchSettingsText", LocalizedResources.Default["NoSuchSettingsText"]);
        }
    }
}
