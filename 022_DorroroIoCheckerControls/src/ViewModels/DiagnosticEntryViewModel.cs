namespace Dorroro.IoCheckerControls.ViewModels;

using System.Linq;
using Dorroro.Domain;
using Dorroro.IoCheckerApplication;
using Velteza.Common.ViewModels;
using System;
using ModulesInterop;

/// <summary>
/// Class representing ViewModel for alarm entries.
/// </summary>
public class DiagnosticEntryViewModel : ViewModelBase
{
    private string details;
    private string description;
    private int absoluteChannelNumber;
    private IoCheckerModule module;
    private IChannelViewModel channelDataContext;
    private DateTime timeStamp;
    private IAlarmLogEntry alarmLogEntry;
    private DiagnosticEntry diagnosticEntry;
    private IIoTestModuleSettings moduleSettings;
    private CpuLogEntry logEntry;
    private int slotNumber;
    private int channelNumber;

    /// <summary>
    /// Initializes a new instance of the <see cref="DiagnosticEntryViewModel" /> class.
    /// </summary>
    /// <param name="module">The module.</param>
    /// <param name="moduleSettings">The module settings.</param>
    public DiagnosticEntryViewModel(IoCheckerModule module, IIoTestModuleSettings moduleSettings)
    {
        // This constructor stores only the settings; the module parameter is not assigned.
        this.moduleSettings = moduleSettings;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DiagnosticEntryViewModel" /> class.
    /// </summary>
    /// <param name="alarm">The alarm.</param>
    public DiagnosticEntryViewModel(IAlarmLogEntry alarm, IIoTestModuleSettings moduleSettings)
    {
        this.AlarmLogEntry = alarm;
        this.SlotNumber = alarm.SlotNumber;
        this.moduleSettings = moduleSettings;
        this.ProcessAlarm(this.AlarmLogEntry);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DiagnosticEntryViewModel" /> class.
    /// </summary>
    /// <param name="entry">The diagnostic entry.</param>
    public DiagnosticEntryViewModel(DiagnosticEntry entry, IIoTestModuleSettings moduleSettings)
    {
        this.DiagnosticEntry = entry;
        this.SlotNumber = entry.SlotNumber;
        this.moduleSettings = moduleSettings;
        this.ProcessEntry(entry);
    }

    #region Properties (9) 
    /// <summary>
    /// Gets or sets the alarm log entry.
    /// </summary>
    /// <value>
    /// The alarm log entry.
    /// </value>
    public IAlarmLogEntry AlarmLogEntry
    {
        get
        {
            return this.alarmLogEntry;
        }

        set
        {
            this.alarmLogEntry = value;
            this.OnPropertyChanged("AlarmLogEntry");
        }
    }

    public CpuLogEntry LogEntry
    {
        get
        {
            return this.logEntry;
        }

        set
        {
            this.logEntry = value;
            this.OnPropertyChanged("LogEntry");
        }
    }

    /// <summary>
    /// Gets or sets the diagnostic entry.
    /// </summary>
    /// <value>
    /// The diagnostic entry.
    /// </value>
    public DiagnosticEntry DiagnosticEntry
    {
        get
        {
            return this.diagnosticEntry;
        }

        set
        {
            this.diagnosticEntry = value;
            this.OnPropertyChanged("DiagnosticEntry");
        }
    }

    /// <summary>
    /// Gets or sets the slot number.
    /// </summary>
    /// <value>
    /// The slot number.
    /// </value>
    public int SlotNumber
    {
        get
        {
            return this.slotNumber;
        }

        set
        {
            this.slotNumber = value;
            this.OnPropertyChanged("SlotNumber");
        }
    }

    /// <summary>
    /// Gets or sets the absolute channel number.
    /// </summary>
    /// <value>
    /// The absolute channel number.
    /// </value>
    public int AbsoluteChannelNumber
    {
        get
        {
            return this.absoluteChannelNumber;
        }

        set
        {
            this.absoluteChannelNumber = value;
            this.OnPropertyChanged("AbsoluteChannelNumber");
        }
    }

    /// <summary>
    /// Gets or sets the channel number.
    /// </summary>
    /// <value>
    /// The channel number.
    /// </value>
    public int ChannelNumber
    {
        get
        {
            return this.channelNumber;
        }

        set
        {
            this.channelNumber = value;
            this.OnPropertyChanged("ChannelNumber");
        }
    }

    /// <summary>
    /// Gets or sets the module.
    /// </summary>
    /// <value>
    /// The module.
    /// </value>
    public IoCheckerModule Module
    {
        get
        {
            return this.module;
        }

        set
        {
            this.module = value;
            // Setting Module recomputes the absolute channel number from ChannelNumber, so
            // ChannelNumber must be set before Module.
            this.AbsoluteChannelNumber = this.GetaAbsoluteChannelNumber(this.ChannelNumber);
            this.ResolveDataContext(this.module);
            this.OnPropertyChanged("Module");
        }
    }

    /// <summary>
    /// Gets the channel index.
    /// </summary>
    /// <value>
    /// The channel index.
    /// </value>
    public string ChannelIndex
    {
        get
        {
            if (this.ChannelDataContext != null)
            {
                // A resolved channel's index takes precedence over the raw channel number; an
                // alarm without a resolved channel yields an empty string.
                return this.ChannelDataContext.ChannelIndex;
            }
            else
            {
                if (this.DiagnosticEntry == null)
                {
                    return string.Empty;
                }

                return this.DiagnosticEntry.ChannelNumber.ToString();
            }
        }
    }

    /// <summary>
    /// Gets or sets the channel data context.
    /// </summary>
    /// <value>
    /// The channel data context.
    /// </value>
    public IChannelViewModel ChannelDataContext
    {
        get
        {
            return this.channelDataContext;
        }

        set
        {
            this.channelDataContext = value;
            this.OnPropertyChanged("ChannelDataContext");
        }
    }

    /// <summary>
    /// Gets or sets the description.
    /// </summary>
    /// <value>
    /// The description.
    /// </value>
    public string Description
    {
        get
        {
            return this.description;
        }

        set
        {
            this.description = value;
            this.OnPropertyChanged("Description");
        }
    }

    /// <summary>
    /// Gets or sets the details.
    /// </summary>
    /// <value>
    /// The details.
    /// </value>
    public string Details
    {
        get
        {
            return this.details;
        }

        set
        {
            this.details = value;
            this.OnPropertyChanged("Details");
        }
    }

    /// <summary>
    /// Gets or sets the time stamp.
    /// </summary>
    /// <value>
    /// The time stamp.
    /// </value>
    public DateTime TimeStamp
    {
        get
        {
            return this.timeStamp;
        }

        set
        {
            this.timeStamp = value;
            this.OnPropertyChanged("TimeStamp");
        }
    }
    #endregion Properties 

    #region Methods (7) 

    // Private Methods (7) 

    /// <summary>
    /// Processes the alarm.
    /// </summary>
    /// <param name="alarmLogEntry">The alarm log entry.</param>
    private void ProcessAlarm(IAlarmLogEntry alarmLogEntry)
    {
        this.ChannelNumber = alarmLogEntry.ChannelNumber;
        this.Description = alarmLogEntry.Description;
        this.TimeStamp = alarmLogEntry.TimeStamp;
    }

    /// <summary>
    /// Processes the diagnostic entry.
    /// </summary>
    /// <param name="entry">The diagnostic entry.</param>
    private void ProcessEntry(DiagnosticEntry entry)
    {
        this.Description = entry.ErrorText;
        this.Details = entry.HelpText;
        this.ChannelNumber = entry.ChannelNumber;
        this.TimeStamp = entry.TimeStamp;
    }

    /// <summary>
    /// Gets the absolute channel number.
    /// </summary>
    /// <param name="channelNumber">The channel number.</param>
    /// <returns>A value indicating the absolute chanell number.</returns>
    private int GetaAbsoluteChannelNumber(int channelNumber)
    {
        int absoluteChannelNumber = channelNumber;

        // 0x8000 equals 32768, so the else branch keeps the value unchanged while skipping the
        // settings actions.
        if (absoluteChannelNumber != 0x8000) // Magic number not mapped
        {
            var result = this.moduleSettings.DiagnosticsChannelNumberActions.PerformActions(this.Module.Device, this.Module.Module, absoluteChannelNumber);
            // If the mapping fails, the raw channel number is used.
            if (result.IsSuccess)
            {
                absoluteChannelNumber = result.Value;
            }
        }
        else
        {
            absoluteChannelNumber = 32768; // Module
        }

        return absoluteChannelNumber;
    }

    /// <summary>
    /// Resolves the data context.
    /// </summary>
    /// <param name="currentModule">The current module.</param>
    public void ResolveDataContext(IoCheckerModule currentModule)
    {
        if (currentModule != null && currentModule.Category != IoCheckerModuleCategory.CPU)
        {
            var moduleView = currentModule.ResolveModuleViewModel();

            if (moduleView != null)
            {
                // For special modules the channel is matched as text: an index with no "Q" whose
                // digits equal the number.
                if (currentModule.Category == IoCheckerModuleCategory.IOLinkMaster)
                {
                    //// Get the correct view model of the managed module
                    this.ChannelDataContext = moduleView.GetChannelData().Where(p => p.Module == currentModule).FirstOrDefault(p => !p.ChannelIndex.Contains("Q") && new string(p.ChannelIndex.Where(char.IsDigit).ToArray()) == this.AbsoluteChannelNumber.ToString());
                }
                else
                {
                    this.ChannelDataContext = moduleView.GetChannelData().Where(p => p.Module == currentModule).FirstOrDefault(p => p.AbsoluteChannelNumber == this.AbsoluteChannelNumber);
                }

                // When no channel matches, the module view's representation of that number is used
                // instead, and that may also be null.
                if (this.ChannelDataContext == null)
                {
                    this.ChannelDataContext = moduleView.GetChannelDataRepresentation(this.AbsoluteChannelNumber);
                }
            }
        }
    }

    public override bool Equals(object obj)
    {
        bool isEquals = false;

        var other = obj as DiagnosticEntryViewModel;
        if (other != null)
        {
            // Matching entry references override the module and text comparison, so two entries
            // with the same text but different source entries are not equal.
            if (other.Module == this.Module && other.Description == this.Description && other.Details == this.Details)
            {
                isEquals = true;
            }

            if (other.AlarmLogEntry != null && this.AlarmLogEntry != null)
            {
                isEquals = other.AlarmLogEntry == this.AlarmLogEntry;
            }

            if (other.DiagnosticEntry != null && this.DiagnosticEntry != null)
            {
                isEquals = other.DiagnosticEntry == this.DiagnosticEntry;
            }
        }

        return isEquals;
    }

    public override int GetHashCode()
    {
        // The hash is based on the instance, so equal entries can hash differently. Hash
        // collections can therefore keep duplicates that Equals would merge.
        return base.GetHashCode() + 1;
    }
    #endregion Methods 
}
