/*
 * Assigns a fixed category whenever the category text contains its configured string.
 * string.Contains is an ordinal, case-sensitive substring test, so "DI" also matches "F-DI". That
 * is why the chains list the longer strings first.
 */
using Dorroro.Domain.TopologyUtils.Domain;
using Velteza.Gsdml.Domain;

namespace Dorroro.Domain.TopologyUtils.Classifiers
{
    public class StandardCategoryClassifier : CategoryClassifier
    {
        private readonly string categoryString;
        private readonly ModuleCategory category;

        public StandardCategoryClassifier(string categoryString, ModuleCategory category)
        {
            this.categoryString = categoryString;
            this.category = category;
        }

        public override bool IsValid(IModule module, string category) => category.Contains(categoryString);

        public override void Handle(IModule module) => module.Category = category;
    }
}
