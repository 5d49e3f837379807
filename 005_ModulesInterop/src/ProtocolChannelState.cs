namespace ModulesInterop
{
    /// <summary>
    /// Result of checking one channel. The attributes supply localized labels, so a new member
    /// needs a resource key.
    /// </summary>
    public enum ProtocolChannelState
    {
        [Velteza.Services.Localization.LocalizedDescription("Msg_ModuleInterop_Views_ProtocolControl_Open", typeof(ModulesInterop.Properties.Resources))]
        Open,
        [Velteza.Services.Localization.LocalizedDescription("Msg_ModuleInterop_Views_ProtocolControl_OK", typeof(ModulesInterop.Properties.Resources))]
        OK,
        [Velteza.Services.Localization.LocalizedDescription("Msg_ModuleInterop_Views_ProtocolControl_NOK", typeof(ModulesInterop.Properties.Resources))]
        NOK,

        // Not checked since the last reset (None), or a state that an imported protocol text does
        // not name (Planned).
        None,
        Planned
    }
}
