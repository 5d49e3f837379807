using System.IO;
using System.Linq;
using Dorroro.Gui.Modules.Settings.ViewModels;
using Velteza.Services.Options;
using Xunit;

namespace Dorroro.Tests.Settings
{
    /// <summary>
    /// The general settings page: its own view model needs WPF's collection views and is followed by
    /// reading (each of its options is written through the options manager when it changes); the
    /// subnet list beneath it and the settings toolbar run here, on the options file of a folder of
    /// their own.
    /// </summary>
    public class GeneralSettingsTests
    {
        [Fact]
        public void AnAddedSubnetIsSavedThroughTheOptionsManagerAndReadBack()
        {
            var directory = Path.Combine(Path.GetTempPath(), "dorroro-settings-" + Path.GetRandomFileName());
            Directory.CreateDirectory(directory);
            try
            {
                var optionsManager = new OptionsManager(directory);
                optionsManager.LoadOptions();
                var subnets = new SubnetScanControlViewModel(optionsManager, null, null);
                // A second subnet beside the default one (editing a field ends in a WPF message box
                // check, which Mono lacks).
                subnets.AddNewCommand.Execute(null);
                // Leaving the page keeps the list in memory; the toolbar's Save writes it.
                subnets.UpdateOptions();
                new SettingsToolbarViewModel(optionsManager).ExecuteSaveSettings.Execute(null);

                var readBack = new OptionsManager(directory);
                readBack.LoadOptions();
                var read = new SubnetScanControlViewModel(readBack, null, null).SubnetConfigurations;
                Assert.Equal(new[] { "192.168.0.1", "192.168.0.0" }, read.Select(s => s.IpAddress));
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }
    }
}
