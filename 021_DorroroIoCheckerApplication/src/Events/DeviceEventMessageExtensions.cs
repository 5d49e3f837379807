namespace Dorroro.IoCheckerApplication.Events
{
    using System.Linq;
    using Dorroro.Common.Events;
    using Dorroro.Domain;
    using Dorroro.Exceptions;
    using Dorroro.IoCheckerApplication.Properties;

    /// <summary>
    /// Offers extension methods for event handling.
    /// </summary>
    public static class DeviceEventMessageExtensions
    {
        /// <summary>
        /// Gets the event arguments for failsafe modules not avaliable
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>
        /// 	<see cref="IoCheckEventArgs"/>
        /// </returns>
        public static IoCheckEventArgs GetFailsafeModulesNotAvailableArgs(this IDevice device)
        {
            // Uses the shared assignment title and reports the device as not usable for the
            // fail-safe check.
            return new IoCheckEventArgs(device, Resources.Msg_IoCheckerApplication_FAddressAssignment_FAddressAssignmentTitle, Resources.Msg_IoCheckerApplication_FAddressAssignment_FailsafeModulesNotAvailable, EventSeverity.Error, IoTestMessageType.NotUsable);
        }

        public static IoCheckEventArgs GetIsIpForwardedArgs(this IDevice device)
        {
            // Fallback text when the device has no routing gateway name; no formatting is applied
            // to it.
            var text = Resources.Msg_IoCheckerApplication_FAddressAssignment_IsRoutedMessage;

            // ReSharper disable once StringLiteralTypo
            if (!string.IsNullOrEmpty(device.RoutingGatewayName))
            {
                // Reading the readable gateway name can throw a validation exception, so the raw
                // gateway name is used in that case instead.
                try
                {
                    // The resource string is expected to hold exactly one placeholder for the
                    // gateway name.
                    text = string.Format(Resources.Msg_IoCheckerApplication_FAddressAssignment_IsIpForwardedMessage, device.ReadableRoutingGatewayName);
                }
                catch (ValidationException)
                {
                    text = string.Format(Resources.Msg_IoCheckerApplication_FAddressAssignment_IsIpForwardedMessage, device.RoutingGatewayName);
                }
            }

            // Both the routed and the forwarded text are reported with the same routed message
            // type.
            return new IoCheckEventArgs(device, Resources.Msg_IoCheckerApplication_FAddressAssignment_FAddressAssignmentTitle, text, EventSeverity.Error, IoTestMessageType.IsIpForwarded);
        }

        /// <summary>
        /// Gets the event arguments for missing configuration
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>
        /// 	<see cref="IoCheckEventArgs"/>
        /// </returns>
        public static IoCheckEventArgs GetMissingConfigurationArgs(this IDevice device)
        {
            // Missing and duplicated configurations share one message type and differ only in the
            // text.
            return new IoCheckEventArgs(device, Resources.Msg_IoCheckerApplication_FAddressAssignment_FAddressAssignmentTitle, Resources.Msg_IoCheckerApplication_FAddressAssignment_MissingConfigurationMessage, EventSeverity.Error, IoTestMessageType.IsNotConfiguredCorrectly);
        }

        /// <summary>
        /// Gets the event arguments for duplicated configurations
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>
        /// 	<see cref="IoCheckEventArgs"/>
        /// </returns>
        public static IoCheckEventArgs GetDuplicatedConfigurationArgs(this IDevice device)
        {
            return new IoCheckEventArgs(device, Resources.Msg_IoCheckerApplication_FAddressAssignment_FAddressAssignmentTitle, Resources.Msg_IoCheckerApplication_FAddressAssignment_DuplicatedConfigurationMessage, EventSeverity.Error, IoTestMessageType.IsNotConfiguredCorrectly);
        }

        /// <summary>
        /// Gets the event arguments for f addresses processing failed
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>
        /// 	<see cref="IoCheckEventArgs"/>
        /// </returns>
        public static IoCheckEventArgs GetFAddressesProcessingFailedArgs(this IDevice device)
        {
            // Combine f address addresses in an error message
            var fAddressMessage = new System.Text.StringBuilder();
            // The first line is the general failure text; one line per inconsistent fail-safe
            // module follows.
            fAddressMessage.AppendLine(Resources.Msg_IoCheckerApplication_FAddressAssignment_FAddressesProcessingFailed);

            foreach (var module in device.Modules)
            {
                // Only fail-safe modules whose F-address is not consistent are listed; when none
                // match, the message holds only the header and the diagnostics hint.
                if (module.IsFailSafe && !module.IsFAddressConsistent)
                {
                    // The resource string takes the module index as its first placeholder and the
                    // module name as its second.
                    fAddressMessage.AppendLine(string.Format(Resources.Msg_IoCheckerApplication_FAddressAssignment_InconsistantModule, module.ModuleIndex, module.ModuleName));
                }
            }

            // The empty line separates the module list from the closing diagnostics hint.
            fAddressMessage.AppendLine();
            fAddressMessage.Append(Resources.Msg_IoCheckerApplication_FAddressAssignment_CheckDiagnostics);

            return new IoCheckEventArgs(device, Resources.Msg_IoCheckerApplication_FAddressAssignment_FAddressAssignmentTitle, fAddressMessage.ToString(), EventSeverity.Error, IoTestMessageType.FAddressesProcessingFailed);
        }

        /// <summary>
        /// Gets the event arguments for f addresses consistant
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>
        /// 	<see cref="IoCheckEventArgs"/>
        /// </returns>
        public static IoCheckEventArgs GetFAddressesConsistantArgs(this IDevice device)
        {
            // Success uses its own reset title rather than the assignment title.
            return new IoCheckEventArgs(device, Resources.Msg_IoCheckerApplication_FAddressAssignment_ResetSuccessfulTitle, Resources.Msg_IoCheckerApplication_FAddressAssignment_ResetSuccessfulMessage, EventSeverity.Success, IoTestMessageType.FAddressesConsistant);
        }

        /// <summary>
        /// Gets the event arguments for f addresses preparation failed
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>
        /// 	<see cref="IoCheckEventArgs"/>
        /// </returns>
        public static IoCheckEventArgs GetFAddressesPreparationFailedArgs(this IDevice device)
        {
            return new IoCheckEventArgs(device, Resources.Msg_IoCheckerApplication_FAddressAssignment_FAddressAssignmentTitle, Resources.Msg_IoCheckerApplication_FAddressAssignment_ParametrizationFailedMessage, EventSeverity.Error, IoTestMessageType.FAddressesPreparationFailed);
        }

        /// <summary>
        /// Gets the event arguments for f addresses processing.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>
        /// 	<see cref="IoCheckEventArgs"/>
        /// </returns>
        public static IoCheckEventArgs GetFAddressesProcessingArgs(this IDevice device)
        {
            return new IoCheckEventArgs(device, Resources.Msg_IoCheckerApplication_FAddressAssignment_FAddressAssignmentTitle, Resources.Msg_IoCheckerApplication_FAddressAssignment_ProcessingMessage, EventSeverity.Success, IoTestMessageType.FAddressesProcessing);
        }

        /// <summary>
        /// Gets the event arguments for f addresses preparation.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>
        /// 	<see cref="IoCheckEventArgs"/>
        /// </returns>
        public static IoCheckEventArgs GetFAddressesPreparationArgs(this IDevice device)
        { 
            return new IoCheckEventArgs(device, Resources.Msg_IoCheckerApplication_FAddressAssignment_FAddressAssignmentTitle, Resources.Msg_IoCheckerApplication_FAddressAssignment_PreparingMessage, EventSeverity.Success, IoTestMessageType.FAddressesPreparation);
        }

        /// <summary>
        /// Gets the event arguments for unknown modules.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>
        /// 	<see cref="IoCheckEventArgs"/>
        /// </returns>
        public static IoCheckEventArgs GetUnknownModulesArgs(this IDevice device)
        {
            // Despite its name this holds the list of unknown modules; only its count is used
            // below.
            var unknownModulesCount = device.Modules.Where(p => p.Category == Velteza.Gsdml.Domain.ModuleCategory.Unknown).ToList();

            // ReSharper disable once JoinDeclarationAndInitializer
            var messageText = Resources.Msg_IoCheckerApplication_FAddressAssignment_UnknownModuleMessage;
            // With zero or one unknown module the singular text without a count is used; only two
            // or more switch to the counted text.
            if (unknownModulesCount.Count > 1)
            {
                messageText = string.Format(Resources.Msg_IoCheckerApplication_FAddressAssignment_UnknownModulesMessage, unknownModulesCount.Count);
            }

            return new IoCheckEventArgs(device, Resources.Msg_IoCheckerApplication_FAddressAssignment_FAddressAssignmentTitle, messageText, EventSeverity.Error, IoTestMessageType.UnknownModules);
        }
    }
}
