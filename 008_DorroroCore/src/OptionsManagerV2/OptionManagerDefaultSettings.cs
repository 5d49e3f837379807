/*
 * Fills in default values for the options named in OptionKeys through the options manager. Most
 * options are written only when a typed read of the key fails, so values already stored are kept.
 * Two options are reset on every call.
 */
using System.IO;
using Velteza.Services.Interfaces;

namespace Dorroro.Core.OptionsManagerV2;

public static class OptionManagerDefaultSettings
{
    public static void LoadDefaultSettings(IOptionsManagerV2 optionsManager)
    {
        // A failed typed read, for example when the key has never been stored, triggers writing
        // the default; a successful read leaves the stored value untouched.
        if (optionsManager.GetOptionValue<string>(OptionKeys.AutomaticIpAddress).IsFailure)
        {
            optionsManager.SetOptionValue(OptionKeys.AutomaticIpAddress, "192.168.0.0");
        }

        if (optionsManager.GetOptionValue<string>(OptionKeys.AutomaticSubnetMask).IsFailure)
        {
            optionsManager.SetOptionValue(OptionKeys.AutomaticSubnetMask, "255.255.255.0");
        }

        if (optionsManager.GetOptionValue<bool>(OptionKeys.AutomaticNameAssignment).IsFailure)
        {
            optionsManager.SetOptionValue(OptionKeys.AutomaticNameAssignment, false);
        }

        if (optionsManager.GetOptionValue<bool>(OptionKeys.AutomaticIpAssignment).IsFailure)
        {
            optionsManager.SetOptionValue(OptionKeys.AutomaticIpAssignment, false);
        }

        if (optionsManager.GetOptionValue<bool>(OptionKeys.ManualNetworkScanner).IsFailure)
        {
            optionsManager.SetOptionValue(OptionKeys.ManualNetworkScanner, false);
        }

        // SendEpmToControllers and AutomaticIpScanning are written without a check, so every call
        // resets both to false whatever was saved before.
        optionsManager.SetOptionValue(OptionKeys.SendEpmToControllers, false);

        optionsManager.SetOptionValue(OptionKeys.AutomaticIpScanning, false);

        if (optionsManager.GetOptionValue<bool>(OptionKeys.AutomaticIpForwardingScanning).IsFailure)
        {
            optionsManager.SetOptionValue(OptionKeys.AutomaticIpForwardingScanning, false);
        }

        if (optionsManager.GetOptionValue<bool>(OptionKeys.ReadSinamicsComponents).IsFailure)
        {
            optionsManager.SetOptionValue(OptionKeys.ReadSinamicsComponents, false);
        }

        if (optionsManager.GetOptionValue<bool>(OptionKeys.ReadAssetManagementData).IsFailure)
        {
            // The default here depends on whether a file already exists at OptionsFilePath: if it
            // does the option becomes true, and if there is no file it becomes false.
            if (File.Exists(optionsManager.OptionsFilePath))
            {
                optionsManager.SetOptionValue(OptionKeys.ReadAssetManagementData, true);
            }
            else
            {
                optionsManager.SetOptionValue(OptionKeys.ReadAssetManagementData, false);
            }
        }

        if (optionsManager.GetOptionValue<bool>(OptionKeys.ReadFiberOpticData).IsFailure)
        {
            optionsManager.SetOptionValue(OptionKeys.ReadFiberOpticData, true);
        }
    }
}
