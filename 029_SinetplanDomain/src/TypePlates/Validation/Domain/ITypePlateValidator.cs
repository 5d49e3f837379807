/*
 * Contract for checking TypePlateParameters with validators that can be linked in sequence through
 * NextValidator.
 */
using Velteza.Common.Base;

namespace Sinetplan.Domain.TypePlates.Validation.Domain
{
  public interface ITypePlateValidator
  {
    ITypePlateValidator NextValidator { get; }

    /// <summary>
    /// The method returns an ITypePlateValidator, so several registrations can be chained in one
    /// expression.
    /// </summary>
    ITypePlateValidator RegisterNextValidator(ITypePlateValidator nextClassifier);

    Result Validate(TypePlateParameters typePlateParameters, string propertyName="");

    Result IsValid(TypePlateParameters typePlateParameters);
  }
}
