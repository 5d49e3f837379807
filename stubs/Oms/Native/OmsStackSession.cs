// Stand-in for the native OMS stack: a session of the S7 online services with one CPU, reached over
// the PG/PC interface on the stand-in network. Calls answer with an error name (null when done), as
// the native stack's error codes are named.
using System.Collections.Generic;
using System.Linq;

namespace Velteza.Oms.Native
{
    /// <summary>
    /// A submodule of a configuration to download: its address, IO lengths and parameter records.
    /// </summary>
    public sealed class OmsStackSubmoduleConfig
    {
        public uint Slot { get; set; }

        public uint Subslot { get; set; }

        public int InputLength { get; set; }

        public int OutputLength { get; set; }

        public IDictionary<uint, byte[]> Records { get; set; } = new Dictionary<uint, byte[]>();
    }

    public sealed class OmsStackSession
    {
        public const string NoConnection = "enError_NoConnection";
        public const string SessionClosed = "enError_SessionClosed";
        public const string ReadOnlySession = "enError_ReadOnlySession";
        public const string ConfigurationMismatch = "enError_ConfigurationMismatch";
        public const string NotConfigured = "enError_NotConfigured";
        public const string RecordNotFound = "enError_RecordNotFound";

        private readonly bool readOnly;
        private bool closed;
        private int diagnosticsRead;

        private OmsStackSession(OmsStandInCpu cpu, bool readOnly)
        {
            Cpu = cpu;
            this.readOnly = readOnly;
        }

        public OmsStandInCpu Cpu { get; }

        /// <summary>
        /// Opens a session with the CPU at <paramref name="ipAddress"/> through the PG/PC interface
        /// <paramref name="pgPcAlias"/> of the adapter <paramref name="adapterDescription"/>; a
        /// read-only session refuses every call that changes the CPU.
        /// </summary>
        public static string Open(string adapterDescription, string pgPcAlias, string ipAddress, bool readOnly, out OmsStackSession session)
        {
            session = null;
            var cpu = string.IsNullOrEmpty(adapterDescription) || string.IsNullOrEmpty(pgPcAlias) ? null : OmsStandInCpu.Find(ipAddress);
            if (cpu == null)
            {
                return NoConnection;
            }
            session = new OmsStackSession(cpu, readOnly);
            return null;
        }

        public void Close()
        {
            closed = true;
        }

        /// <summary>
        /// Formats the memory card: the CPU loses its configuration and stops.
        /// </summary>
        public string FormatMemoryCard()
        {
            return Change(() =>
            {
                Unconfigure();
                Cpu.IsFormatted = true;
            });
        }

        /// <summary>
        /// Downloads a configuration of the rack's submodules and starts it; a submodule that the
        /// rack does not hold refuses the whole download.
        /// </summary>
        public string Download(IList<OmsStackSubmoduleConfig> submodules)
        {
            if (submodules.Any(c => Cpu.FindSubmodule(c.Slot, c.Subslot) == null))
            {
                return ConfigurationMismatch;
            }
            return Change(() =>
            {
                Unconfigure();
                foreach (var config in submodules)
                {
                    var submodule = Cpu.FindSubmodule(config.Slot, config.Subslot);
                    submodule.Outputs = new byte[config.OutputLength];
                    foreach (var record in config.Records)
                    {
                        submodule.Records[record.Key] = record.Value.ToArray();
                    }
                }
                Cpu.IsInRun = Cpu.IsSwitchInRun;
            });
        }

        public string ReadInputs(uint slot, uint subslot, int length, out byte[] inputs)
        {
            inputs = null;
            var submodule = Cpu.FindSubmodule(slot, subslot);
            var error = closed ? SessionClosed : submodule == null ? ConfigurationMismatch : null;
            if (error == null)
            {
                inputs = new byte[length];
                System.Array.Copy(submodule.Inputs, inputs, System.Math.Min(length, submodule.Inputs.Length));
            }
            return error;
        }

        public string WriteOutputs(uint slot, uint subslot, byte[] outputs)
        {
            var submodule = Cpu.FindSubmodule(slot, subslot);
            if (submodule == null || submodule.Outputs.Length != outputs.Length)
            {
                return NotConfigured;
            }
            return Change(() => submodule.Outputs = outputs.ToArray());
        }

        public string ReadRecord(uint slot, uint subslot, uint index, out byte[] data)
        {
            data = null;
            if (closed)
            {
                return SessionClosed;
            }
            byte[] record = null;
            if (Cpu.FindSubmodule(slot, subslot)?.Records.TryGetValue(index, out record) != true)
            {
                return RecordNotFound;
            }
            data = record.ToArray();
            return null;
        }

        public string WriteRecord(uint slot, uint subslot, uint index, byte[] data)
        {
            var submodule = Cpu.FindSubmodule(slot, subslot);
            return submodule == null ? RecordNotFound : Change(() => submodule.Records[index] = data.ToArray());
        }

        public string ReadSwitch(out bool isInRun)
        {
            isInRun = Cpu.IsSwitchInRun;
            return closed ? SessionClosed : null;
        }

        public string Stop()
        {
            return Change(() => Cpu.IsInRun = false);
        }

        /// <summary>
        /// Resets the CPU to factory settings: no configuration, outputs and records gone.
        /// </summary>
        public string ResetToFactorySettings()
        {
            return Change(() =>
            {
                Unconfigure();
                Cpu.IsFormatted = false;
            });
        }

        /// <summary>
        /// The diagnostic buffer entries this session has not read yet.
        /// </summary>
        public string ReadDiagnosticBuffer(out IList<OmsStandInDiagnostic> entries)
        {
            entries = null;
            if (closed)
            {
                return SessionClosed;
            }
            entries = Cpu.DiagnosticBuffer.Skip(diagnosticsRead).ToList();
            diagnosticsRead += entries.Count;
            return null;
        }

        private void Unconfigure()
        {
            Cpu.IsInRun = false;
            foreach (var submodule in Cpu.Modules.SelectMany(m => m.Submodules))
            {
                submodule.Outputs = new byte[0];
                submodule.Records.Clear();
            }
        }

        private string Change(System.Action change)
        {
            if (closed || readOnly)
            {
                return closed ? SessionClosed : ReadOnlySession;
            }
            lock (Cpu)
            {
                change();
            }
            return null;
        }
    }
}
