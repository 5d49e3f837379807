using System.IO;
using Dorroro.Core.OptionsManagerV2;
using Velteza.Services.Options;
using Xunit;

namespace Dorroro.Tests.Start
{
    /// <summary>
    /// The options the bootstrapper loads at start (InitOptionsManager): a first run of the new
    /// format takes over the old file's settings, then the defaults fill what is missing.
    /// </summary>
    public class StartOptionsTests
    {
        private static OptionsManager InitOptionsManager(string directory)
        {
            var optionsManager = new OptionsManager(directory);
            if (!File.Exists(optionsManager.OptionsFilePath))
            {
                var oldOptionsReader = new OldOptionsReader(directory);
                oldOptionsReader.Load();
                new OptionsUpgrade(optionsManager, oldOptionsReader).Upgrade();
            }

            optionsManager.LoadOptions();
            OptionManagerDefaultSettings.LoadDefaultSettings(optionsManager);
            return optionsManager;
        }

        [Fact]
        public void OldOptionsAreUpgradedOnceAndDefaultsFillTheRest()
        {
            var directory = Path.Combine(Path.GetTempPath(), "dorroro-start-options-" + Path.GetRandomFileName());
            Directory.CreateDirectory(directory);
            try
            {
                var oldFile = new OldOptionsReader(directory).AppDataOptionsFilePath;
                File.WriteAllText(oldFile,
                    "<Options><Option Key=\"Culture\" Value=\"de\"/><Option Key=\"AutomaticIpAddress\" Value=\"10.0.0.0\"/>" +
                    "<Option Key=\"AutomaticIpScanning\" Value=\"True\"/><OptionList Key=\"RecentFiles\"><Item>a.xml</Item></OptionList></Options>");

                var optionsManager = InitOptionsManager(directory);

                Assert.False(File.Exists(oldFile));
                Assert.True(File.Exists(optionsManager.OptionsFilePath));
                Assert.Equal("de", optionsManager.GetOptionValue<string>("Culture").Value);
                // An upgraded value stays; a default only fills a missing one, except the options
                // that every start switches off.
                Assert.Equal("10.0.0.0", optionsManager.GetOptionValue<string>(OptionKeys.AutomaticIpAddress).Value);
                Assert.Equal("255.255.255.0", optionsManager.GetOptionValue<string>(OptionKeys.AutomaticSubnetMask).Value);
                Assert.False(optionsManager.GetOptionValue<bool>(OptionKeys.AutomaticIpScanning).Value);

                // The next start finds the new file and reads it as saved.
                optionsManager.SetOptionValue("Culture", "fr");
                Assert.Equal("fr", InitOptionsManager(directory).GetOptionValue<string>("Culture").Value);
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }
    }
}
