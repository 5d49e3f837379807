/*
 * Carries every value the validator chains read: flow or plate fields, the lists of existing flows
 * and plates, and flags that loosen the name checks. It holds data only and contains no logic.
 */
namespace Sinetplan.Domain.TypePlates.Validation.Domain
{
    using System.Collections.Generic;
    using Sinetplan.Domain.Network;


    public class TypePlateParameters
    {
        public TypePlateParameters()
        {
            SourceDevice = null;
            SourceInterface = null;
            DestinationDevice = null;
            DestinationInterface = null;
            // The string fields start as "test", so a fresh instance passes NameValidator's
            // empty-name check.
            Name = "test";
            Version = "test";
            Author = "test";
            Category = "test";
            // 72 is MaxPacketSizeValidator's lower bound, and a Burst equal to MaxPacketSize
            // passes BurstValidator, so a fresh instance clears the numeric checks. The enum
            // properties keep their zero values.
            MaxPacketSize = 72;
            Burst = 72;
            SustainableRate = 72;
            // Empty lists give the uniqueness checks nothing to clash with.
            AllFlows = new List<IAnpFlow>();
            AllTypePlates = new List<IAnpTypePlate>();

            // NameValidator reads the first two flags. Empty names fail while verification is
            // enabled, and AllowLongName raises the length limit from 40 to 256.
            IsEmptyStringsVerificationEnabled = true;
            AllowLongName = false;
            AllowInvalidNameCharacters = false;
        }

        public string Name { get; set; }


        public string Version { get; set; }


        public string Author { get; set; }


        public string Category { get; set; }


        public long MaxPacketSize { get; set; }


        public long Burst { get; set; }


        public long SustainableRate { get; set; }


        public TransmissionType TransmissionType { get; set; }


        public FlowPriority TrafficClass { get; set; }


        public IpProtocol Protocol { get; set; }


        /// <summary>
        /// Devices and interfaces may stay null. The flow validators pass a check until both ends
        /// it compares are set.
        /// </summary>
        public IAnpDevice SourceDevice { get; set; }


        public IAnpDevice DestinationDevice { get; set; }


        public IAnpInterface SourceInterface { get; set; }


        public IAnpInterface DestinationInterface { get; set; }


        /// <summary>
        /// These are the existing flows that AnpFlowNameValidator compares a new flow name against.
        /// </summary>
        public ICollection<IAnpFlow> AllFlows { get; set; }


        public ICollection<IAnpTypePlate> AllTypePlates { get; set; }

        /// <summary>
        /// The plates a new name and version must not clash with; the same list as AllTypePlates.
        /// </summary>
        public ICollection<IAnpTypePlate> TypePlates => AllTypePlates;


        public bool IsEmptyStringsVerificationEnabled { get; set; }


        public bool AllowLongName { get; set; }


        public bool AllowInvalidNameCharacters { get; set; }
    }
}
