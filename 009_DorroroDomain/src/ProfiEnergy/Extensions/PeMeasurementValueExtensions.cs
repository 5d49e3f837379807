/*
 * Extension entry point that classifies a PeMeasurementValue in place through one static
 * MeasurementValueClassifier, built once when this class is first used.
 */
using Dorroro.Domain.ProfiEnergy.Classifiers;

namespace Dorroro.Domain.ProfiEnergy.Extensions
{
    public static class PeMeasurementValueExtensions
    {
        private static readonly MeasurementValueClassifier Classifier = new MeasurementValueClassifier();

        public static void Classify(this PeMeasurementValue peMeasurementValue)
        {
            Classifier.Classify(peMeasurementValue);
        }
    }
}
