/*
 * Checks that the protocol fits the chosen traffic class and is not HSYNC on a broadcast
 * transmission.
 */
namespace Sinetplan.Domain.TypePlates.Validation.SharedValidators
{
    using System.Linq;
    using Sinetplan.Domain.Extensions;
    using Properties;
    using Sinetplan.Domain.TypePlates.Validation.Domain;
    using Velteza.Common.Base;


    public class ProtocolValidator : TypePlateValidatorBase
    {
        public override string PropertyName => "Protocol";

        public override Result IsValid(TypePlateParameters typePlateParameters)
        {
            // The allowed protocols come from the GetIpProtocols extension on the traffic class. A
            // protocol outside that set fails before the HSYNC rule is tested.
            if (!typePlateParameters.TrafficClass.GetIpProtocols().Contains(
                typePlateParameters.Protocol))
            {
                return Result.Fail(string.Format(
                    Resources.Msg_AnpDomain_TypePlateManagerValidation_ErrorMsg09));
            }

            // HSYNC is rejected for BROADCAST only. Other transmission types with HSYNC reach Ok
            // here.
            if (typePlateParameters.Protocol == IpProtocol.HSYNC &&
                typePlateParameters.TransmissionType == TransmissionType.BROADCAST)
            {
                return Result.Fail(string.Format(
                    Resources.Msg_AnpDomain_TypePlateManagerValidation_ErrorMsg10));
            }

            return Result.Ok();
        }
    }
}
