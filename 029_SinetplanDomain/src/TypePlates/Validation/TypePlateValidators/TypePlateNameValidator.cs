/*
 * Handles the uniqueness part of Name validation against an optional list of existing plates. It
 * hands over to the base check only when the list is missing or contains a plate with the same
 * name and version.
 */
using System.Linq;
using Velteza.Common.Base;
using Sinetplan.Domain.TypePlates.Validation.Domain;

namespace Sinetplan.Domain.TypePlates.Validation.TypePlateValidators
{
    public class TypePlateNameValidator : TypePlateValidatorBase
    {
        public override string PropertyName => nameof(AnpTypePlate.Name);

        public override Result IsUniqueAndValid(TypePlateParameters typePlateParameters)
        {
            if (typePlateParameters.TypePlates == null) { return base.IsUniqueAndValid(typePlateParameters); }

            // The comparison ignores case on both fields, so "Cam" and "cam" with the same version
            // count as a match. Name and Version must be non-null on the parameters and on every
            // listed plate, or ToLowerInvariant throws.
            if (typePlateParameters.TypePlates.AsEnumerable().Any(tp =>
                    tp.Name.ToLowerInvariant().Equals(typePlateParameters.Name.ToLowerInvariant()) &&
                    tp.Version.ToLowerInvariant().Equals(typePlateParameters.Version.ToLowerInvariant())))
            {
                return base.IsUniqueAndValid(typePlateParameters);
            }

            // No matching name-version pair means the base check is skipped entirely.
            return Result.Ok();
        }

    }
}
