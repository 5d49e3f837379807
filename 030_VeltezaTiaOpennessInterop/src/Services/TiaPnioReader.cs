/*
 * Collects per-interface IO planning data for a TIA project from files already written under a
 * working directory. For each interface of each device returned by Controllers(), it derives a
 * subdirectory from the module and interface names and skips the interface if that directory is
 * absent. Otherwise it reads two files with fixed names and two files found by name pattern into
 * one IoData entry. PnioFilesReader turns any absent file into a default value, so an entry can be
 * partly filled.
 */
using Velteza.Tia.Openness.Interop.Domain;
using Velteza.Tia.Openness.Interop.Domain.HW;
using Velteza.Tia.Openness.Interop.Domain.PNIO;
using Velteza.Tia.Openness.Interop.Extensions;
using Velteza.Common.Extensions;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Velteza.Tia.Openness.Interop.Services
{
    public class TiaPnioReader
    {
        private readonly PnioFilesReader pnioFilesReader;
        private readonly string dirPath;
        /// <summary>
        /// Character that replaces any character not allowed in directory or file names when paths
        /// are built from module and interface names.
        /// </summary>
        private const char ReplaceChar = '-';

        public TiaPnioReader(PnioFilesReader pnioFilesReader, string dirPath)
        {
            this.pnioFilesReader = pnioFilesReader;
            this.dirPath = dirPath;
        }

        public IEnumerable<IoData> ReadIoData(TiaProject tiaProject)
        {
            var ioDatas = new List<IoData>();
            foreach (var device in tiaProject.Devices.Controllers())
            {
                foreach (var tiaInterface in device.Interfaces())
                {
                    // Checked first because the IRT lookups below call Directory.GetFiles, which
                    // throws on a missing directory.
                    if (!Directory.Exists(GetSubTempPath(tiaInterface))) continue;

                    var slcInputDataFilePath = GetSlcInputDataFilePath(tiaInterface);
                    var slcOutputDataFilePath = GetSlcOutputDataFilePath(tiaInterface);
                    var irtPlanningOutputFilePath = GetIrtPlanningOutputDataFilePath(tiaInterface);
                    var irtPreplanningOutputFilePath = GetIrtPreplanningOutputDataFilePath(tiaInterface);

                    var ioData = new IoData
                                     {
                                         DeviceName = device.Name,
                                         ModuleName = tiaInterface.Parent.Name ,
                                         InterfaceName = tiaInterface.Name,
                                         SlcInputData = pnioFilesReader.ReadSlcInputData(slcInputDataFilePath),
                                         SlcOutputData = pnioFilesReader.ReadSlcOutputData(slcOutputDataFilePath),
                                         IrtPlanningOutput = pnioFilesReader.ReadIrtPlanningOutputData(irtPlanningOutputFilePath),
                                         IrtPreplanningOutput = pnioFilesReader.ReadIrtPreplanningOutputData(irtPreplanningOutputFilePath)
                                     };

                    ioDatas.Add(ioData);
                }
            }

            return ioDatas;
        }

        private string GetSubTempPath(TiaInterface tiaInterface)
        {
            // E.g. module "CPU 1516" and interface "X1" give subdirectory "CPU 1516_X1" under
            // dirPath.
            var dirName = $"{tiaInterface.Parent.Name}_{tiaInterface.Name}".ReplaceInvalidDirNameChars(ReplaceChar);
            return Path.Combine(dirPath, dirName);
        }

        private string GetSlcInputDataFilePath(TiaInterface tiaInterface)
        {
            var subTempPath = GetSubTempPath(tiaInterface);
            // Same prefix as the directory, e.g. "CPU 1516_X1_PnFrameData_InputXml_Mode2.xml".
            var filename = $"{tiaInterface.Parent.Name}_{tiaInterface.Name}_PnFrameData_InputXml_Mode2.xml".ReplaceInvalidFileNameChars(ReplaceChar);
            return Path.Combine(subTempPath, filename);
        }

        private string GetSlcOutputDataFilePath(TiaInterface tiaInterface)
        {
            var subTempPath = GetSubTempPath(tiaInterface);
            var filename = $"{tiaInterface.Parent.Name}_{tiaInterface.Name}_PnFrameData_OutputXml_Mode2.xml".ReplaceInvalidFileNameChars(ReplaceChar);
            return Path.Combine(subTempPath, filename);
        }

        private string GetIrtPlanningOutputDataFilePath(TiaInterface tiaInterface)
        {
            // Takes the first file whose name starts with the fixed prefix and whose path ends
            // with "SecondRun.xml". Directory.GetFiles gives no guaranteed order, so with several
            // matches the pick is not fixed, and with none the result is null.
            var filePath = Directory.GetFiles(GetSubTempPath(tiaInterface)).FirstOrDefault(p => Path.GetFileName(p).StartsWith("S7Lauther_output") && p.EndsWith("SecondRun.xml"));
            return filePath;
        }

        private string GetIrtPreplanningOutputDataFilePath(TiaInterface tiaInterface)
        {
            var filePath = Directory.GetFiles(GetSubTempPath(tiaInterface)).FirstOrDefault(p => Path.GetFileName(p).StartsWith("S7Lauther_output") && p.EndsWith("PrepRun.xml"));
            return filePath;
        }
    }
}
