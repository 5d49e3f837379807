/*
 * Builds the chain of read-implicit record processors and returns its first link, sharing one data
 * manager and one set of request actions among all of them.
 */
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Pnio.ReadImplicit.Domain;
using Dorroro.Scanner.Pnio.ReadImplicit.Processors;

namespace Dorroro.Scanner.Pnio.ReadImplicit.Factories
{
    public class CyclicRecordProcessorFactory
    {
        public ICyclicRecordProcessor Create(ScannerDataManager dataManager, IReadImplicitActions actions)
        {
            ICyclicRecordProcessor im0Processor = new Im0Processor(dataManager, actions);

            // Order matters because a packet is handled by the first processor whose IsValid
            // accepts it; EndProcessor accepts every packet, so it must stay last, and any
            // processor registered after it would never be reached.
            im0Processor.RegisterNextProcessor(new Im1Processor(dataManager, actions))
                        .RegisterNextProcessor(new Im2Processor(dataManager, actions))
                        .RegisterNextProcessor(new Im3Processor(dataManager, actions))
                        .RegisterNextProcessor(new RealIdentificationDataProcessor(dataManager, actions))
                        .RegisterNextProcessor(new PdRealDataProcessor(dataManager, actions))
                        .RegisterNextProcessor(new Im0FilterDataProcessor(dataManager, actions))
                        .RegisterNextProcessor(new AssetManagementProcessor(dataManager, actions))
                        .RegisterNextProcessor(new ApiDataProcessor(dataManager, actions))
                        .RegisterNextProcessor(new ProfiEnergyProcessor(dataManager, actions))
                        .RegisterNextProcessor(new DiagnosticBufferProcessor(dataManager, actions))
                        .RegisterNextProcessor(new PdPortFoDataRealProcessor(dataManager, actions))
                        .RegisterNextProcessor(new ArDataProcessor(dataManager, actions))
                        .RegisterNextProcessor(new EndProcessor(actions));

            // Callers feed packets into the head; RegisterNextProcessor's return value is
            // discarded because the links now hold each other.
            return im0Processor;
        }
    }
}
