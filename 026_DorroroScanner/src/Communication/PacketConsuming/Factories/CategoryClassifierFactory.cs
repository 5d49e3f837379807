/*
 * Assembles the top-level module-category chain. It is a flat run of StandardCategoryClassifier
 * links, each pairing a text key with a ModuleCategory. Next come the roots of six smaller trees
 * built by the sibling factories (Pneumatic, CP, CM, Motor, TM, AL), then a closing
 * EndCategoryClassifier. The interface describes lookup as walking this chain, with a
 * SubClassifier branch under each nested root, so the registration order here is the order in
 * which tests are reached. Each call to Create builds every classifier anew, including those from
 * the nested factories.
 */
using Dorroro.Gsdml;
using Dorroro.Scanner.Infrastructure.TopologyUtils.CategoryClassification.Classifiers;
using Dorroro.Scanner.Infrastructure.TopologyUtils.CategoryClassification.Domain;

namespace Dorroro.Scanner.Communication.PacketConsuming.Factories
{
    public class CategoryClassifierFactory
    {
        /// <summary>
        /// Nothing is cached between calls, so two calls return two independent sets of classifier
        /// objects.
        /// </summary>
        public ICategoryClassifier Create()
        {
            // The head is the "AQ" link, followed by "AO", "AI", "DQ", "DO" and "DI". These analog
            // and digital keys are therefore the first tests in the chain, ahead of every other
            // top-level key.
            ICategoryClassifier prodNumClassifier =
                new StandardCategoryClassifier("AQ", ModuleCategory.Anlg_AIO);
            // Several keys repeat in other places as separate instances. "IO", "AI", "AQ", "DI"
            // and "DQ" appear both here and inside the AL tree, and "AS-Interface" appears under
            // both the CP and CM trees. The top-level copies sit earlier in the chain than the
            // nested trees. Some categories are shared: "IM" and "extension" both give
            // Isolation_Module, "AQ"/"AO" give Anlg_AIO, and "DQ"/"DO" give Dig_AIO. Moving a link
            // changes which key is tested first.
            prodNumClassifier
                    .RegisterNextClassifier(
                        new StandardCategoryClassifier("AO", ModuleCategory.Anlg_AIO))
                    .RegisterNextClassifier(
                        new StandardCategoryClassifier("AI", ModuleCategory.Anlg_AIO))
                    .RegisterNextClassifier(
                        new StandardCategoryClassifier("DQ", ModuleCategory.Dig_AIO))
                    .RegisterNextClassifier(
                        new StandardCategoryClassifier("DO", ModuleCategory.Dig_AIO))
                    .RegisterNextClassifier(
                        new StandardCategoryClassifier("DI", ModuleCategory.Dig_AIO))
                    .RegisterNextClassifier(
                        new StandardCategoryClassifier("RFID", ModuleCategory.CM_Identification_and_Maintenance))
                    .RegisterNextClassifier(
                        new StandardCategoryClassifier("PS", ModuleCategory.Power_Supply))
                    .RegisterNextClassifier(
                        new StandardCategoryClassifier("HCS", ModuleCategory.Coding_Switch))
                    .RegisterNextClassifier(
                        new StandardCategoryClassifier("CIM", ModuleCategory.Communications_Interface_Module))
                    .RegisterNextClassifier(
                        new StandardCategoryClassifier("POM", ModuleCategory.Power_Originating_Module))
                    .RegisterNextClassifier(
                        new StandardCategoryClassifier("IM", ModuleCategory.Isolation_Module))
                    .RegisterNextClassifier(
                        new StandardCategoryClassifier("extension", ModuleCategory.Isolation_Module))
                    .RegisterNextClassifier(
                        new StandardCategoryClassifier("PM", ModuleCategory.Power_Module))

                    // Server module
                    .RegisterNextClassifier(
                        new StandardCategoryClassifier("Server", ModuleCategory.Server_Module))

                    // BA Special functions
                    .RegisterNextClassifier(
                        new StandardCategoryClassifier("Special", ModuleCategory.BA_Special_Functions))

                    // Fail module
                    .RegisterNextClassifier(
                        new StandardCategoryClassifier("FM", ModuleCategory.Fail_safe))

                    // BA Sensor module
                    .RegisterNextClassifier(
                        new StandardCategoryClassifier("SENSE", ModuleCategory.BA_Sensor_Module))

                    // Motion sensor
                    .RegisterNextClassifier(
                        new StandardCategoryClassifier("POS-INPUT", ModuleCategory.Motion_sensor))

                    // Flow sensor
                    .RegisterNextClassifier(
                        new StandardCategoryClassifier("Flow sensor", ModuleCategory.Flow_sensor))

                    // BusAdapter
                    .RegisterNextClassifier(
                        new StandardCategoryClassifier("BusAdapter", ModuleCategory.BusAdapterModule))

                    // IO-Link
                    .RegisterNextClassifier(
                        new StandardCategoryClassifier("IO", ModuleCategory.CM_IOLink))

                    // Encoder
                    .RegisterNextClassifier(
                        new StandardCategoryClassifier("PA", ModuleCategory.Encoder))

                    // Start of classifier chain for category Pneumatic
                    .RegisterNextClassifier(
                        new PneumaticCategoryClassifierFactory().Create())

                    // Start of classifier chain for category CP
                    .RegisterNextClassifier(
                        new CpCategoryClassifierFactory().Create())

                    // Start of classifier chain for category CM
                    .RegisterNextClassifier(
                        new CmCategoryClassifierFactory().Create())

                    // Start of classifier chain for category Motor STC
                    .RegisterNextClassifier(
                        new MotorStarterCategoryClassifierFactory().Create())

                    // Start of classifier chain for category TM
                    .RegisterNextClassifier(
                        new TmCategoryClassifierFactory().Create())

                    // Start of classifier chain for category AL
                    .RegisterNextClassifier(
                        new AlCategoryClassifierFactory().Create())

                    .RegisterNextClassifier(
                        new EndCategoryClassifier());

            // The head is returned. The EndCategoryClassifier registered last closes the chain, as
            // every sibling factory's chain is closed.
            return prodNumClassifier;
        }
    }
}
