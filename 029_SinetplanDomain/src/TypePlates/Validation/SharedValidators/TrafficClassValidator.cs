/*
 * Forbids the real-time classes on broadcast transmissions.
 */
namespace Sinetplan.Domain.TypePlates.Validation.SharedValidators
{
    using Properties;
    using Sinetplan.Domain.TypePlates.Validation.Domain;
    using Velteza.Common.Base;


    public class TrafficClassValidator : TypePlateValidatorBase
    {
        public override string PropertyName => "TrafficClass";

        public override Result IsValid(TypePlateParameters typePlateParameters)
        {
            // Non-broadcast transmissions accept any traffic class.
            if (typePlateParameters.TransmissionType == TransmissionType.BROADCAST)
            {
                // Only RtClass1, RtClass2 and RtClass3 are rejected. Any other class passes even
                // for broadcast.
                if (typePlateParameters.TrafficClass == FlowPriority.RtClass1 ||
                    typePlateParameters.TrafficClass == FlowPriority.RtClass2 ||
                    typePlateParameters.TrafficClass == FlowPriority.RtClass3)
                {
                    return
                        Result
                            .Fail(
                                string.Format(
                                    Resources.Msg_AnpDomain_TypePlateManagerValidation_ErrorMsg11))
                            ;
                }
            }

            return Result.Ok();
        }
    }
}
