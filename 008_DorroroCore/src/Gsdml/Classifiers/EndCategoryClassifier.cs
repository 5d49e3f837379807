/*
 * Ends a classifier chain: IsValid accepts every category and Handle leaves the module untouched,
 * so classification stops here.
 */
using Dorroro.Core.Gsdml.Domain;
using Dorroro.Domain;

namespace Dorroro.Core.Gsdml.Classifiers
{
    public class EndCategoryClassifier : CategoryClassifier
    {
        public override bool IsValid(IModule module, string category)
        {
            return true;
        }

        public override void Handle(IModule module)
        {
        }
    }
}
