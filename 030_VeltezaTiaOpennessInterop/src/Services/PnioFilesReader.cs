/*
 * Reads the four PROFINET IO planning XML files into typed objects through XmlService. It gives
 * the type's default value when a file is missing or fails to deserialize, so such a file shows up
 * as an empty property instead of an error.
 */
using Velteza.Tia.Openness.Interop.Domain.PNIO;
using Velteza.Services.Xml;
using System.IO;

namespace Velteza.Tia.Openness.Interop.Services
{
    public class PnioFilesReader
    {
        public SlcInputData ReadSlcInputData(string path)
        {
            return ReadPnioFile<SlcInputData>(path);
        }

        public SlcOutputData ReadSlcOutputData(string path)
        {
            return ReadPnioFile<SlcOutputData>(path);
        }

        public IrtPlanningOutput ReadIrtPlanningOutputData(string path)
        {
            return ReadPnioFile<IrtPlanningOutput>(path);
        }

        public IrtPreplanningOutput ReadIrtPreplanningOutputData(string path)
        {
            return ReadPnioFile<IrtPreplanningOutput>(path);
        }

        private static T ReadPnioFile<T>(string pnioFilePath)
        {
            // File.Exists returns false for a null path, so a caller that found no matching file
            // also gets the default.
            if (!File.Exists(pnioFilePath))
            {
                return default(T);
            }

            var result = XmlService.Deserialize<T>(pnioFilePath);
            return result.IsSuccess ? result.Value : default(T);
        }
    }
}
