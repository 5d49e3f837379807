using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;
using Dorroro.Domain;

namespace Dorroro.IoCheckerWrapper.Shared
{
    /// <summary>
    /// The PCIOX controller server's side of the named-pipe duplex channel.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IPCIOXControllerCallBackContract))]
    public interface IPCIOXControllerContract : IDisposable
    {
        [OperationContract]
        bool CheckConnection();

        [OperationContract]
        void SubscribeToEvents();

        [OperationContract]
        void WrapIOCheckerInit(string macAddress, string iniPath, string sectionName, string controllerIp, string controllerMask);

        [OperationContract]
        void WrapIOCheckerStop();

        /// <summary>
        /// Returns a Task, so the wrapper can await the write's completion on the server instead of
        /// blocking.
        /// </summary>
        [OperationContract]
        Task WrapWriteIOData(List<WriteIoInfo> writeIoInfos);

        [OperationContract]
        Task WrapUpdateData(UpdateData updateData);

        /// <summary>
        /// One-way: the call returns without waiting for a reply, so it does not fail when the
        /// server exits before answering.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void Exit(PCIOXServerExitCodes exitCode);
    }

    /// <summary>
    /// The callbacks the PCIOX controller server raises in the wrapper.
    /// </summary>
    public interface IPCIOXControllerCallBackContract
    {
        /// <summary>
        /// All callbacks are one-way, so the server does not wait for the wrapper to handle them,
        /// and a fault in a handler is not reported back to the server.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void AlarmCallback(AlarmInfo alarmInfo);

        [OperationContract(IsOneWay = true)]
        void ArCallback(ArInfo ar);

        [OperationContract(IsOneWay = true)]
        void ReadRecordCallback(int moduleNr, int recordIndex, byte[] receivedRecord);

        [OperationContract(IsOneWay = true)]
        void ReadIODataCallback(int moduleNr, int submoduleNr, byte[] receivedData, int ioxs);

        [OperationContract(IsOneWay = true)]
        void InitCallback(bool InitDelegate);

        [OperationContract(IsOneWay = true)]
        void InfoCallback(string message);

        [OperationContract(IsOneWay = true)]
        void ErrorCallback(PCIOXServerExitCodes exitCode);

        [OperationContract(IsOneWay = true)]
        void DiffBlockCallback(DiffBlockInfo alarmInfo);

        [OperationContract(IsOneWay = true)]
        void RestartCallback();

        [OperationContract(IsOneWay = true)]
        void PingCallback();
    }
}
