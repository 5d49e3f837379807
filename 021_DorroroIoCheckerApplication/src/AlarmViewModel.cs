using System;
using ModulesInterop;
using Dorroro.Domain;
using Dorroro.Gui.Common.ViewModels;

namespace Dorroro.IoCheckerApplication
{
    /// <seealso cref="Dorroro.Gui.Common.ViewModels.ViewModelBase" />
    public class AlarmViewModel : ViewModelBase
    {
        /// <summary>
        /// The alarm
        /// </summary>
        private Alarm alarm;

        /// <summary>
        /// The time stamp
        /// </summary>
        private DateTime timeStamp;

        /// <summary>
        /// The description
        /// </summary>
        private AlarmDescription description;

        /// <summary>
        /// The source module
        /// </summary>
        private IoCheckerModule sourceModule;

        /// <summary>
        /// Initializes a new instance of the <see cref="AlarmViewModel"/> class.
        /// </summary>
        /// <param name="alarm">The alarm.</param>
        /// <param name="description">The description.</param>
        public AlarmViewModel(Alarm alarm, AlarmDescription description)
        {
            // Assignments go through the property setters, so each raises its change notification
            // during construction; no listener can be attached yet, so these notifications reach
            // nobody.
            Alarm = alarm;
            // The time stamp is the local machine time at which this view model was built, not a
            // time carried by the alarm itself.
            this.TimeStamp = DateTime.Now;
            this.Description = description;
        }

        /// <summary>
        /// Gets or sets the alarm.
        /// </summary>
        /// <value>
        /// The alarm.
        /// </value>
        public Alarm Alarm
        {
            get
            {
                return this.alarm;
            }
            set
            {
                // The setter notifies even when the new value equals the old one, so bindings
                // refresh on every assignment.
                this.alarm = value;
                // The name passed here must match the property name exactly, or bound views will
                // not refresh; renaming the property requires updating this string.
                this.OnPropertyChanged("Alarm");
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

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public AlarmDescription Description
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
        /// Gets or sets the source module.
        /// </summary>
        /// <value>
        /// The source module.
        /// </value>
        public IoCheckerModule SourceModule
        {
            get
            {
                return this.sourceModule;
            }
            // The source module is never set by the constructor and stays null until a caller
            // assigns it.
            set
            {
                this.sourceModule = value;
                this.OnPropertyChanged("SourceModule");
            }
        }
    }
}
