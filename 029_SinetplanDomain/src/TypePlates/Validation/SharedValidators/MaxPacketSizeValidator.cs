/*
 * Keeps the maximum packet size within a fixed inclusive range.
 */
namespace Sinetplan.Domain.TypePlates.Validation.SharedValidators
{
    using Properties;
    using Sinetplan.Domain.TypePlates.Validation.Domain;
    using Velteza.Common.Base;


    public class MaxPacketSizeValidator : TypePlateValidatorBase
    {
        /// <summary>
        /// Both bounds are inclusive: 72 and 1530 pass, while 71 and 1531 fail. Both bounds are
        /// formatted into the failure message.
        /// </summary>
        private const int Min = 72;
        private const int Max = 1530;


        public override string PropertyName => "MaxPacketSize";


        public override Result IsValid(TypePlateParameters typePlateParameters)
        {
            if (Min > typePlateParameters.MaxPacketSize || typePlateParameters.MaxPacketSize > Max)
            {
                return
                    Result.Fail(
                        string.Format(Resources.Msg_AnpDomain_TypePlateManagerValidation_ErrorMsg05,
                            Min, Max));
            }

            return Result.Ok();
        }
    }
}
