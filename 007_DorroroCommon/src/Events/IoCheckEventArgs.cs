namespace Dorroro.Common.Events
{
    using System;
    using Dorroro.Domain;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// Serializable, with explicit values that run from 0 to 24 without gaps; new entries belong at
    /// the end to keep the numbers unchanged.
    /// </summary>
    [Serializable]
    public enum IoTestMessageType
    {
        /// <summary>
        ///     There is no error and information will be displayed
        /// </summary>
        Information = 0,

        /// <summary>
        ///     The PCIOX dll encountered some error.
        /// </summary>
        PcioxError = 1,

        /// <summary>
        ///     ASI address is incorrect.
        /// </summary>
        AsiAddressError = 2,

        /// <summary>
        ///     ASI address is setted.
        /// </summary>
        AsiAddressAssigned = 3,

        /// <summary>
        ///     Error when trying to load informations from INI file.
        /// </summary>
        IniFileIoError = 4,

        /// <summary>
        ///     Unauthorized access to INI file.
        /// </summary>
        IniFileUnauthorizedError = 5,

        /// <summary>
        ///     Can not get filnemame of ini file.
        /// </summary>
        IniFileNullReferenceError = 6,

        /// <summary>
        ///     Can not establish an AR with the controller.
        /// </summary>
        ArNotEstablishedError = 7,

        /// <summary>
        ///     Device is connected to controller, yet It should be.
        /// </summary>
        ArConnectedToControllerError = 8,

        ParametersLoadingFailedError = 9,

        /// <summary>
        ///     Missed Server station module.
        /// </summary>
        MissingServerModuleError = 10,

        /// <summary>
        ///     Device has been disconnected from controller.
        /// </summary>
        DeviceWasDisconnectedError = 11,

        /// <summary>
        ///     Device is offline.
        /// </summary>
        DeviceIsOfflineError = 12,

        IoTestNotReadyError = 13,

        FAddressesConsistant = 14,

        FAddressesPreparation = 15,

        FAddressesProcessing = 16,

        FAddressesPreparationFailed = 17,

        FAddressesProcessingFailed = 18,

        IsNotConfiguredCorrectly = 19,

        IsIpForwarded = 20,

        FailsafeModulesNotAvailable = 21,

        MemoryCardProtected = 22,

        IoLinkIndicationError = 23,

        UnknownModules = 24,

        /// <summary>
        ///     The function cannot be used on this device.
        /// </summary>
        NotUsable = 25,

        /// <summary>
        ///     The file path could not be opened.
        /// </summary>
        IoTest_Error_FileIoOpenErrorPath = 26,

        /// <summary>
        ///     The file may not be read or written.
        /// </summary>
        IoTest_Error_FileIoFileAccessRight = 27,

        /// <summary>
        ///     The file does not exist.
        /// </summary>
        IoTest_Error_FileIoFileDoesntExist = 28,

        // Names the OMS IO check uses for the messages above.
        DeviceInfrastructureError = MissingServerModuleError,
        ProtectedCpuMemoryCardError = MemoryCardProtected,

        // Names the IO controller's IO check uses for the messages above.
        Disconnect = DeviceWasDisconnectedError,
        IoTestDeviceModulesMissing = DeviceWasDisconnectedError,
        IoTestDeviceOffline = DeviceIsOfflineError,
        IoTestNotReady = IoTestNotReadyError,
        IoTestArActive = ArConnectedToControllerError,
        IoCheckMissingTerminator = MissingServerModuleError,
        IoTestParameterization = ParametersLoadingFailedError
    }

    /// <summary>
    /// Ordered by rising severity: Information 0, Warning 1, Error 2.
    /// </summary>
    [Serializable]
    public enum EventSeverity
    {
        Information = 0,
        Warning     = 1,
        Error       = 2,

        /// <summary>
        /// A step finished well.
        /// </summary>
        Success     = 3,

        /// <summary>
        /// Handled inside the IO test; not shown or forwarded.
        /// </summary>
        Hidden      = 4,

        // The name the IO controller's IO check uses.
        Info        = Information,
    }

    public class IoCheckEventArgs : EventArgs
    {
        #region Constructors and Destructors

        /// <summary>
        /// A default of new ArInfo() is only legal for a value type, so an omitted arInfo is
        /// ArInfo's zero-initialised value. This overload leaves Device null.
        /// </summary>
        public IoCheckEventArgs(string title, string message, EventSeverity severity, IoTestMessageType messageType, ArInfo arInfo = new ArInfo())
        {
            this.Title = title;
            this.Message = message;
            this.Severity = severity;
            this.MessageType = messageType;
            this.ArInfo = arInfo;
        }



        /// <summary>
        /// Chains to the constructor above for the shared fields, then sets Device; that is the
        /// only way to give Device a value.
        /// </summary>
        public IoCheckEventArgs(IScannerDevice device, string title, string message, EventSeverity severity,
                                IoTestMessageType messageType, ArInfo arInfo = new ArInfo()):this(title,message,severity,messageType,arInfo)
        {
            this.Device = device;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Null when the args were built without a device.
        /// </summary>
        public IScannerDevice Device { get; private set; }

        public string Title { get; private set; }

        public string Message { get; private set; }

        public EventSeverity Severity { get; private set; }

        public IoTestMessageType MessageType { get; private set; }

        public ArInfo ArInfo { get; private set; }

        #endregion
    }
}
