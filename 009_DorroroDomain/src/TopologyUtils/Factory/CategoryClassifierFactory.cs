/*
 * Builds the classification chain that CategoryClassifier.Classify walks. The top level is one
 * long next-chain tried in order against a module's category text, and several of its entries come
 * from smaller factories. Each of those factories returns a head classifier whose sub-chain
 * refines the result using the sub-category text. Matching is by substring and the first match
 * wins, so the order of entries decides the outcome. Every chain and sub-chain shown ends in an
 * EndCategoryClassifier, so a walk always has a final link that accepts.
 */
using Dorroro.Domain.TopologyUtils.Classifiers;
using Dorroro.Domain.TopologyUtils.Domain;
using Velteza.Gsdml.Domain;

namespace Dorroro.Domain.TopologyUtils.Factory
{
    public class CategoryClassifierFactory
    {
        /// <summary>
        /// Each call builds new classifier instances, so separate callers never share link state.
        /// The returned head is the Interface classifier, and Classify must start there to walk the
        /// whole list.
        /// </summary>
        public ICategoryClassifier Create()
        {
            // Several strings map to one category: "Interface", "ERTEC200PDEVKit" and "extension"
            // all give Interface, while "HCS" and "TOK_DAP" both give HCS.
            var interfaceClassifier = new StandardCategoryClassifier("Interface", ModuleCategory.Interface);
            // Each RegisterNextClassifier returns the classifier just added, so the following call
            // links after it. A head returned by a sub-factory has only its SubClassifier set,
            // which leaves its NextClassifier free for the link made here. Example: the category
            // "IO Module" contains none of the five strings ahead of the IO Module entry. It is
            // therefore claimed there, not by the general "IO" entry further down.
            interfaceClassifier.RegisterNextClassifier(new StandardCategoryClassifier("ERTEC200PDEVKit", ModuleCategory.Interface))
                               .RegisterNextClassifier(new StandardCategoryClassifier("MSI local", ModuleCategory.MSILocal))
                               .RegisterNextClassifier(new StandardCategoryClassifier("MSO local", ModuleCategory.MSOLocal))
                               .RegisterNextClassifier(new StandardCategoryClassifier("Coupler", ModuleCategory.Coupler))
                               .RegisterNextClassifier(new IoModuleCategoryClassifierFactory().Create())
                               .RegisterNextClassifier(new StandardCategoryClassifier("DataRecord", ModuleCategory.DataRecord))
                               .RegisterNextClassifier(new AqCategoryClassifierFactory().Create())
                               .RegisterNextClassifier(new AiCategoryClassifierFactory().Create())
                               .RegisterNextClassifier(new AoCategoryClassifierFactory().Create())
                               .RegisterNextClassifier(new StandardCategoryClassifier("Mixed", ModuleCategory.Mixed))
                               .RegisterNextClassifier(new StandardCategoryClassifier("Test", ModuleCategory.Test))
                               .RegisterNextClassifier(new DqCategoryClassifierFactory().Create())
                               .RegisterNextClassifier(new DiCategoryClassifierFactory().Create())
                               .RegisterNextClassifier(new DoCategoryClassifierFactory().Create())
                               .RegisterNextClassifier(new FestoCategoryClassifierFactory().Create())
                               .RegisterNextClassifier(new StandardCategoryClassifier("RFID", ModuleCategory.Rfid))
                               .RegisterNextClassifier(new StandardCategoryClassifier("PS", ModuleCategory.Powersupply))
                               .RegisterNextClassifier(new StandardCategoryClassifier("HCS", ModuleCategory.HCS))
                               .RegisterNextClassifier(new StandardCategoryClassifier("TOK_DAP", ModuleCategory.HCS))
                               .RegisterNextClassifier(new StandardCategoryClassifier("CIM", ModuleCategory.CIM))
                               .RegisterNextClassifier(new StandardCategoryClassifier("POM", ModuleCategory.POM))
                               .RegisterNextClassifier(new ImCategoryClassifierFactory().Create())
                               .RegisterNextClassifier(new StandardCategoryClassifier("extension", ModuleCategory.Interface))
                               .RegisterNextClassifier(new PmCategoryClassifierFactory().Create())
                               .RegisterNextClassifier(new StandardCategoryClassifier("Server", ModuleCategory.Server))
                               .RegisterNextClassifier(new StandardCategoryClassifier("Special", ModuleCategory.Special))
                               .RegisterNextClassifier(new StandardCategoryClassifier("FM", ModuleCategory.FM))
                               .RegisterNextClassifier(new StandardCategoryClassifier("SENSE", ModuleCategory.SENSE))
                               .RegisterNextClassifier(new StandardCategoryClassifier("POS-INPUT", ModuleCategory.PosInput))
                               .RegisterNextClassifier(new StandardCategoryClassifier("Flow sensor", ModuleCategory.FlowSensor))
                               .RegisterNextClassifier(new StandardCategoryClassifier("BusAdapter", ModuleCategory.BusAdapter))
                               .RegisterNextClassifier(new StandardCategoryClassifier("IO", ModuleCategory.IO))
                               .RegisterNextClassifier(new StandardCategoryClassifier("PA", ModuleCategory.PA))
                               .RegisterNextClassifier(new PneumaticCategoryClassifierFactory().Create())
                               .RegisterNextClassifier(new CpCategoryClassifierFactory().Create())
                               .RegisterNextClassifier(new CmCategoryClassifierFactory().Create())
                               .RegisterNextClassifier(new MotorStarterCategoryClassifierFactory().Create())
                               .RegisterNextClassifier(new TmCategoryClassifierFactory().Create())
                               .RegisterNextClassifier(new AlCategoryClassifierFactory().Create())
                               .RegisterNextClassifier(new EndCategoryClassifier());
            // Returning the head rather than the value of the fluent chain matters, because that
            // chain's last call returned the EndCategoryClassifier.
            return interfaceClassifier;
        }
    }

    public class ImCategoryClassifierFactory
    {
        public ICategoryClassifier Create()
        {
            // A category containing "IM" is first set to Interface. Only a sub-category containing
            // "BA Send" changes it to IM; any other sub-category leaves Interface in place.
            var imClassifier = new StandardCategoryClassifier("IM", ModuleCategory.Interface);
            imClassifier.RegisterSubClassifier(new StandardCategoryClassifier("BA Send", ModuleCategory.IM))
                        .RegisterNextClassifier(new EndCategoryClassifier());
            return imClassifier;
        }
    }

    public class FestoCategoryClassifierFactory
    {
        public ICategoryClassifier Create()
        {
            // Special category for Festo AP-I technology
            var apiTechClassifier = new StandardCategoryClassifier("AP-I technology", ModuleCategory.APITech);
            // Matches when the sub-category contains "IoLinkMaster" or the module name contains
            // "IOL", turning APITech into IO; otherwise the End link keeps APITech.
            apiTechClassifier.RegisterSubClassifier(new ModuleNameCategoryClassifier("IOL", "IoLinkMaster", ModuleCategory.IO))
                             .RegisterNextClassifier(new EndCategoryClassifier());
            return apiTechClassifier;
        }
    }

    public class CmCategoryClassifierFactory
    {
        public ICategoryClassifier Create()
        {
            var cmClassifier = new StandardCategoryClassifier("CM", ModuleCategory.APITech);
            // A CM head sets APITech, and this sub-chain then takes the first of AS-Interface, IO,
            // PtP Modules or Freeport Module that applies. The IO link tests the sub-category for
            // "IO" and the module name for "IO-Link". Because it comes before the PtP and Freeport
            // entries, a module whose name contains "IO-Link" gets IO even when its sub-category
            // names one of those.
            cmClassifier.RegisterSubClassifier(new StandardCategoryClassifier("AS-Interface", ModuleCategory.ASInterface))
                        .RegisterNextClassifier(new ModuleNameCategoryClassifier("IO-Link", "IO", ModuleCategory.IO))
                        .RegisterNextClassifier(new StandardCategoryClassifier("PtP Modules", ModuleCategory.CM))
                        .RegisterNextClassifier(new StandardCategoryClassifier("Freeport Module", ModuleCategory.FreeportModule))
                        .RegisterNextClassifier(new EndCategoryClassifier());
            return cmClassifier;
        }
    }

    public class CpCategoryClassifierFactory
    {
        public ICategoryClassifier Create()
        {
            // A CP head keeps CP unless the sub-category contains "AS-Interface".
            var cpClassifier = new StandardCategoryClassifier("CP", ModuleCategory.CP);
            cpClassifier.RegisterSubClassifier(new StandardCategoryClassifier("AS-Interface", ModuleCategory.ASInterface))
                        .RegisterNextClassifier(new EndCategoryClassifier());
            return cpClassifier;
        }
    }

    public class AiCategoryClassifierFactory
    {
        public ICategoryClassifier Create()
        {
            var aiClassifier = new StandardCategoryClassifier("AI", ModuleCategory.AnalogInput);
            // F-AI is tested before AI because "F-AI" contains "AI"; in the reverse order F-AI
            // sub-categories would land on AnalogInput. Example: the sub-category "F-AI 4xI" gives
            // F_AI and "AI 8xU" gives AnalogInput. "Counter" falls through to End, leaving the
            // AnalogInput set by the head.
            aiClassifier.RegisterSubClassifier(new StandardCategoryClassifier("F-AI", ModuleCategory.F_AI))
                        .RegisterNextClassifier(new StandardCategoryClassifier("AI", ModuleCategory.AnalogInput))
                        .RegisterNextClassifier(new EndCategoryClassifier());
            return aiClassifier;
        }
    }

    public class DiCategoryClassifierFactory
    {
        public ICategoryClassifier Create()
        {
            var diClassifier = new StandardCategoryClassifier("DI", ModuleCategory.DigitalInput);
            // Uses the same ordering as the AI chain: "F-DI" is checked before "DI", since the
            // shorter string would also match it.
            diClassifier.RegisterSubClassifier(new StandardCategoryClassifier("F-DI", ModuleCategory.F_DI))
                        .RegisterNextClassifier(new StandardCategoryClassifier("DI", ModuleCategory.DigitalInput))
                        .RegisterNextClassifier(new EndCategoryClassifier());
            return diClassifier;
        }
    }

    public class DoCategoryClassifierFactory
    {
        public ICategoryClassifier Create()
        {
            var doClassifier = new StandardCategoryClassifier("DO", ModuleCategory.DigitalInput);
            // The F- strings come first for the same substring reason, and both the DO and DQ
            // spellings are accepted. The head, the plain entries and the F- entries set the same
            // values as the DI chain, DigitalInput and F_DI.
            doClassifier.RegisterSubClassifier(new StandardCategoryClassifier("F-DO", ModuleCategory.F_DI))
                        .RegisterNextClassifier(new StandardCategoryClassifier("F-DQ", ModuleCategory.F_DI))
                        .RegisterNextClassifier(new StandardCategoryClassifier("DO", ModuleCategory.DigitalInput))
                        .RegisterNextClassifier(new StandardCategoryClassifier("DQ", ModuleCategory.DigitalInput))
                        .RegisterNextClassifier(new EndCategoryClassifier());

            return doClassifier;
        }
    }

    public class DqCategoryClassifierFactory
    {
        public ICategoryClassifier Create()
        {
            var dqClassifier = new StandardCategoryClassifier("DQ", ModuleCategory.DigitalInput);
            // Mirrors the DO chain with the DQ spellings tested first. This head sits before the
            // DO head in the top-level chain, so a category containing both "DQ" and "DO" meets
            // this head first.
            dqClassifier.RegisterSubClassifier(new StandardCategoryClassifier("F-DQ", ModuleCategory.F_DI))
                        .RegisterNextClassifier(new StandardCategoryClassifier("F-DO", ModuleCategory.F_DI))
                        .RegisterNextClassifier(new StandardCategoryClassifier("DQ", ModuleCategory.DigitalInput))
                        .RegisterNextClassifier(new StandardCategoryClassifier("DO", ModuleCategory.DigitalInput))
                        .RegisterNextClassifier(new EndCategoryClassifier());
            return dqClassifier;
        }
    }

    public class IoModuleCategoryClassifierFactory
    {
        public ICategoryClassifier Create()
        {
            // The sub-category picks IO_Input, IO_Output or Mixed, checked in that order; any
            // other sub-category keeps IO_Module.
            var ioClassifier = new StandardCategoryClassifier("IO Module", ModuleCategory.IO_Module);
            ioClassifier.RegisterSubClassifier(new StandardCategoryClassifier("Input", ModuleCategory.IO_Input))
                        .RegisterNextClassifier(new StandardCategoryClassifier("Output", ModuleCategory.IO_Output))
                        .RegisterNextClassifier(new StandardCategoryClassifier("Mixed", ModuleCategory.Mixed))
                        .RegisterNextClassifier(new EndCategoryClassifier());
            return ioClassifier;
        }
    }

    public class MotorStarterCategoryClassifierFactory
    {
        public ICategoryClassifier Create()
        {
            // Keeps MotorStarter unless the sub-category contains "Direct" or "Reversing". If it
            // contains both, Direct wins because it is checked first.
            var msClassifier = new StandardCategoryClassifier("Motor", ModuleCategory.MotorStarter);
            msClassifier.RegisterSubClassifier(new StandardCategoryClassifier("Direct", ModuleCategory.DirectMS))
                        .RegisterNextClassifier(new StandardCategoryClassifier("Reversing", ModuleCategory.ReversingMS))
                        .RegisterNextClassifier(new EndCategoryClassifier());
            return msClassifier;
        }
    }

    public class PmCategoryClassifierFactory
    {
        public ICategoryClassifier Create()
        {
            // F-PM precedes PM for the same substring reason as the other F- chains.
            var pmClassifier = new StandardCategoryClassifier("PM", ModuleCategory.PM);
            pmClassifier.RegisterSubClassifier(new StandardCategoryClassifier("F-PM", ModuleCategory.F_PM))
                        .RegisterNextClassifier(new StandardCategoryClassifier("PM", ModuleCategory.PM))
                        .RegisterNextClassifier(new EndCategoryClassifier());
            return pmClassifier;
        }
    }

    public class PneumaticCategoryClassifierFactory
    {
        public ICategoryClassifier Create()
        {
            var pneuClassifier = new StandardCategoryClassifier("Pneu", ModuleCategory.PneumaticModule);
            // PQ4VS4 and PQ8VS4 give PneumaticS, PQ8VS8 and PQ16VS8 give PneumaticL, and the three
            // PSU strings give the station categories. None of these strings contains another, so
            // their order does not change the result.
            pneuClassifier.RegisterSubClassifier(new StandardCategoryClassifier("PQ4VS4", ModuleCategory.PneumaticS))
                          .RegisterNextClassifier(new StandardCategoryClassifier("PQ8VS4", ModuleCategory.PneumaticS))
                          .RegisterNextClassifier(new StandardCategoryClassifier("PQ8VS8", ModuleCategory.PneumaticL))
                          .RegisterNextClassifier(new StandardCategoryClassifier("PQ16VS8", ModuleCategory.PneumaticL))
                          .RegisterNextClassifier(new StandardCategoryClassifier("PSU-L", ModuleCategory.PneumaticStationL))
                          .RegisterNextClassifier(new StandardCategoryClassifier("PSU-R", ModuleCategory.PneumaticStationR))
                          .RegisterNextClassifier(new StandardCategoryClassifier("PSU-M", ModuleCategory.PneumaticStationM))
                          .RegisterNextClassifier(new EndCategoryClassifier());
            return pneuClassifier;
        }
    }

    public class TmCategoryClassifierFactory
    {
        public ICategoryClassifier Create()
        {
            var tmClassifier = new StandardCategoryClassifier("TM", ModuleCategory.TM);
            // The sub-category picks Counting, PositionDetection, Weighing or FlowMeasurement, in
            // that order; a sub-category matching none of them keeps TM.
            tmClassifier.RegisterSubClassifier(new StandardCategoryClassifier("Counting", ModuleCategory.Counting))
                        .RegisterNextClassifier(new StandardCategoryClassifier("PositionDetection", ModuleCategory.PositionDetection))
                        .RegisterNextClassifier(new StandardCategoryClassifier("Weighing", ModuleCategory.Weighing))
                        .RegisterNextClassifier(new StandardCategoryClassifier("FlowMeasurement", ModuleCategory.FlowMeasurement))
                        .RegisterNextClassifier(new EndCategoryClassifier());

            return tmClassifier;
        }
    }
}
