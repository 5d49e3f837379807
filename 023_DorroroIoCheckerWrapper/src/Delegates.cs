/*
 * Declares the callback signatures for initialization, errors, info messages, LED status, records,
 * I/O data, alarms, AR and diff-block events. The Wrapper variants receive raw unmanaged pointers
 * with sizes, and the others receive managed byte arrays or domain structs.
 */
using Dorroro.Domain;
using System;
using System.Runtime.InteropServices;

namespace Dorroro.IoCheckerWrapper
{
    public delegate void InitDelegate(bool InitDelegate);
    public delegate void ErrorDelegate(Shared.PCIOXServerExitCodes exitCode);
    /// <summary>
    /// LPStr marshals the message as a pointer to a null-terminated ANSI string when it crosses the
    /// native boundary.
    /// </summary>
    public delegate void InfoDelegate([MarshalAs(UnmanagedType.LPStr)]string message);
    public delegate void ReadLedStatusDelegate(bool bfStatus, bool sfStatus ,bool mtStatus);
    public delegate void ReadRecordDelegate(int moduleNr, int recordIndex, byte[] receivedRecord);
    public delegate void ReadRecordWrapperDelegate(int moduleNr, int recordIndex, IntPtr receivedData,int size);
    /// <summary>
    /// Unlike ReadIODataDelegate, this callback has no module or submodule numbers, only the
    /// buffer, its byte count and ioxs.
    /// </summary>
    public delegate void ReadIODataWrapperDelegate(IntPtr receivedData,int size, int ioxs);
    public delegate void ReadIODataDelegate(int moduleNr, int submoduleNr, byte[] receivedData, int ioxs);
    public delegate void AlarmWrapperDelegate(IntPtr alarmInfo);
    public delegate void ArWrapperDelegate(IntPtr arInfo);
    public delegate void DiffBlockInfoWrapperDelegate(IntPtr diffBlockInfoInfo);
    public delegate void AlarmDelegate(AlarmInfo alarmInfo);
    public delegate void ArDelegate(ArInfo arInfo);
    public delegate void DiffBlockInfoDelegate(DiffBlockInfo alarmInfo);
}
