using ModulesInterop.DataItemProcessing.Domain;

namespace ModulesInterop.DataItemProcessing.Factories
{
    public class DataItemProcessorFactory
    {
        /// <summary>
        /// Each call returns a new processor, which holds no state.
        /// </summary>
        public IDataItemProcessor Create()
        {
            return new DataItemProcessor();
        }
    }
}
