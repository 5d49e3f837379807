/*
 * Builds the validator chain for type plates. It starts with the generic name check and ends with
 * EndValidator.
 */
namespace Sinetplan.Domain.TypePlates.Validation.Factories
{
    using Sinetplan.Domain.TypePlates.Validation.Domain;
    using Sinetplan.Domain.TypePlates.Validation.SharedValidators;
    using Sinetplan.Domain.TypePlates.Validation.TypePlateValidators;


    public class TypePlateValidatorFactory
    {
        public ITypePlateValidator CreateTypePlateValidator()
        {
            var nameValidator = new NameValidator();

            // Plate-specific name, version, author and category checks follow the generic name
            // check, then come the shared size, rate, class and protocol checks. Unlike the flow
            // chain there are no device or interface links. The order decides which error is
            // reported first.
            nameValidator.RegisterNextValidator(new TypePlateNameValidator())
                .RegisterNextValidator(new TypePlateVersionValidator())
                .RegisterNextValidator(new TypePlateAuthorValidator())
                .RegisterNextValidator(new TypePlateCategoryValidator())
                .RegisterNextValidator(new MaxPacketSizeValidator())
                .RegisterNextValidator(new BurstValidator())
                .RegisterNextValidator(new SustainableRateValidator())
                .RegisterNextValidator(new TrafficClassValidator())
                .RegisterNextValidator(new TransmissionTypeValidator())
                .RegisterNextValidator(new ProtocolValidator())
                .RegisterNextValidator(new EndValidator());

            return nameValidator;
        }
    }
}
