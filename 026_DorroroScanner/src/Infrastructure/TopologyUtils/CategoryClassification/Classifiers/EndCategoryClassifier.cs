/*
 * Last link in the category classifier chain: it accepts any module and leaves its category
 * unchanged.
 */
using Dorroro.Domain;
using Dorroro.Scanner.Infrastructure.TopologyUtils.CategoryClassification.Domain;

namespace Dorroro.Scanner.Infrastructure.TopologyUtils.CategoryClassification.Classifiers
{
    public class EndCategoryClassifier : CategoryClassifier
    {
        public override bool IsValid(IModule module, string category)
        {
            // Always true, so Classify stops here and never calls NextClassifier.
            return true;
        }

        public override void Handle(IModule module)
        {
        }
    }
}
