/*
 * Rejects a new flow whose name is already used by any flow in AllFlows.
 */
namespace Sinetplan.Domain.TypePlates.Validation.AnpFlowValidators
{
    using System;
    using System.Linq;
    using Properties;
    using Sinetplan.Domain.TypePlates.Validation.Domain;
    using Velteza.Common.Base;


    public class AnpFlowNameValidator : TypePlateValidatorBase
    {
        public override string PropertyName
        {
            get { return "Name"; }
        }

        public override Result IsValid(TypePlateParameters typePlateParameters)
        {
            // The comparison is case-sensitive, unlike the case-insensitive plate check in
            // TypePlateValidatorBase, so "Flow1" and "flow1" can coexist. The offending name is
            // echoed in the failure message.
            if (typePlateParameters.AllFlows.Any(f =>
                string.Equals(f.Name, typePlateParameters.Name, StringComparison.InvariantCulture)))
            {
                return Result.Fail(string.Format(
                    Resources.Msg_AnpDomain_TypePlateManagerValidation_ExistingFlowName,
                    typePlateParameters.Name));
            }

            return Result.Ok();
        }
    }
}
