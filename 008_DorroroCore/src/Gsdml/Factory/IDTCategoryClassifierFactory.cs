/*
 * Builds the classifier for category "IDT_Modules", mapped to DigitalInput, with a sub-chain of
 * eight named entries: the digital ones map to DigitalInput, the analog ones to AnalogInput and
 * "SPI statistics" to Any, with EndCategoryClassifier last.
 */
using Dorroro.Core.Gsdml.Classifiers;
using Dorroro.Core.Gsdml.Domain;
using Velteza.Gsdml.Domain;

namespace Dorroro.Core.Gsdml.Factory
{
    public class IDTCategoryClassifierFactory
    {
        public ICategoryClassifier Create()
        {
            ICategoryClassifier result = new StandardCategoryClassifier("IDT_Modules", ModuleCategory.DigitalInput);
            // Sub-links are asked in order, so if two could accept one subcategory, the earlier
            // one wins. Keep that in mind when placing names that share a start, such as "Digital
            // Input" and "Digital Input, Counter", or "Analog Output with HART" and "Analog
            // Output".
            result.RegisterSubClassifier(new StandardCategoryClassifier("Digital Input", ModuleCategory.DigitalInput))
                  .RegisterNextClassifier(new StandardCategoryClassifier("Digital Input, Counter", ModuleCategory.DigitalInput))
                  .RegisterNextClassifier(new StandardCategoryClassifier("Digital Output", ModuleCategory.DigitalInput))
                  .RegisterNextClassifier(new StandardCategoryClassifier("Analog Output with HART", ModuleCategory.AnalogInput))
                  .RegisterNextClassifier(new StandardCategoryClassifier("Analog Input with HART", ModuleCategory.AnalogInput))
                  .RegisterNextClassifier(new StandardCategoryClassifier("Analog Output", ModuleCategory.AnalogInput))
                  .RegisterNextClassifier(new StandardCategoryClassifier("Analog Input", ModuleCategory.AnalogInput))
                  .RegisterNextClassifier(new StandardCategoryClassifier("SPI statistics", ModuleCategory.Any))
                  .RegisterNextClassifier(new EndCategoryClassifier());

            return result;
        }

    }
}
