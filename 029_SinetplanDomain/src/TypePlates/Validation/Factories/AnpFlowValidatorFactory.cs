/*
 * Builds the validator chain for flows. Shared name, size, rate, class and protocol checks are
 * interleaved with flow-only name, protocol, device and interface checks.
 */
namespace Sinetplan.Domain.TypePlates.Validation.Factories
{
    using Sinetplan.Domain.TypePlates.Validation.AnpFlowValidators;
    using Sinetplan.Domain.TypePlates.Validation.Domain;
    using Sinetplan.Domain.TypePlates.Validation.SharedValidators;


    public class AnpFlowValidatorFactory
    {
        public ITypePlateValidator CreateAnpFlowValidator()
        {
            var nameValidator = new NameValidator();

            // Each RegisterNextValidator call returns the validator it received, so this
            // expression appends links in order. Validate stops at the first failure. Given a
            // property name, only links with that PropertyName run, so "Name" reaches both
            // NameValidator and AnpFlowNameValidator. EndValidator sits last because the base
            // Validate always calls NextValidator after a pass.
            nameValidator.RegisterNextValidator(new AnpFlowNameValidator())
                .RegisterNextValidator(new MaxPacketSizeValidator())
                .RegisterNextValidator(new BurstValidator())
                .RegisterNextValidator(new SustainableRateValidator())
                .RegisterNextValidator(new TrafficClassValidator())
                .RegisterNextValidator(new TransmissionTypeValidator())
                .RegisterNextValidator(new ProtocolValidator())
                .RegisterNextValidator(new AnpFlowProtocolValidator())
                .RegisterNextValidator(new AnpFlowSourceDeviceValidator())
                .RegisterNextValidator(new AnpFlowSourceInterfaceValidator())
                .RegisterNextValidator(new AnpFlowDestinationDeviceValidator())
                .RegisterNextValidator(new AnpFlowDestinationInterfaceValidator())
                .RegisterNextValidator(new EndValidator());

            return nameValidator;
        }
    }
}
