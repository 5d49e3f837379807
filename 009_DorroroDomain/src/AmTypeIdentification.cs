namespace Dorroro.Domain
{
    /// <summary>
    /// Specifies the enumeration for AM Type Identification (used in PE-Data)
    /// </summary>
    public enum AmTypeIdentification
    {
         /// <summary>
         /// Unspecified
         /// </summary>
         Unspecified = 0,
         
         /// <summary>
         /// A standard PROFINET-based controller
         /// </summary>
         StandardController = 1,

         /// <summary>
         /// A PC-based station
         /// </summary>
         PCbasedStation = 2,

         /// <summary>
         /// An IO-Modul or an IO-Submodul
         /// </summary>
         IoModuleorIoSubmodule = 3,

         /// <summary>
         /// A PROFINET-enabled communication module (e.g. ET200SP CM/CP)
         /// </summary>
         CommunicationModule = 4,

         /// <summary>
         /// An interface module/baseunit (e.g. ET200SP IM)
         /// </summary>
         InterfaceModule = 5,

         /// <summary>
         /// An active network infrastructure component (e.g. switch, router)
         /// </summary>
         ActiveNetworkInfrastructureComponent = 6,

         /// <summary>
         /// Media Attachement Unit
         /// </summary>
         MediaAttachmentUnit = 7,

         /// <summary>
         /// Reserved for AM profiles which float above the respective devices (e.g. I&M Reference Device Handling).
         /// </summary>
         CarrierModule = 256,
         
         /// <summary>
         /// A terminal module (e.g. ET200SP TM)
         /// </summary>
         TerminalModule = 257
    }
}
