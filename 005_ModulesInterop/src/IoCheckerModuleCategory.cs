using System;


namespace ModulesInterop
{
    /// <summary>
    /// Display category set by the classifier chain. It is serialized, so reordering members
    /// changes stored values.
    /// </summary>
    [Serializable]
    public enum IoCheckerModuleCategory 
    {
        Unsupported,
        Digital,
        Analog,
        Head,
        Combined,
        Power,
        Unknown,
        Terminator,
        Empty,
        ASiMaster,
        IOLinkMaster,
        Et200AlSend,
        MotorStarter,
        HcsHeadModule,
        HcsHeatingModule,
        HcsInterfaceModule,
        PneumaticPQxVS4,
        PneumaticPQxVS8,
        PneumaticPSUL,
        PneumaticPSUR,
        PneumaticPSUM,
        Profibus,
        Failsafe,

        // Categories of another version that the device view modules (001, 002, 004) and the IO
        // check controls (022) name. None of the classifiers sets them, so a check against one of
        // them does not match.
        IoTest,
        CPU,
        EthernetTunnel,
        DummyModule,
        PowerSupplyAP,
        IoMasterSystemRedundancyS2,
        PnForSafetyModule,
        PnForSafetyPowerModule,

        // Names the OMS IO check uses for the categories above.
        Legacy = Unsupported,
        NotSupported = Unsupported,
        NotDefined = Unknown,
        SafetyFModule = Failsafe,
        SafetyModule = Power,

        // Names the IO controller's IO check uses: the server module that ends a station, a
        // fail-safe module, a module without channels.
        FailSafeServerModule = Terminator,
        FailSafeModule = Failsafe,
        PassiveModule = Empty
    }
}
