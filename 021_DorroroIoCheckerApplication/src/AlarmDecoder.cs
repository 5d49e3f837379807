/*
 * Maps numeric alarm types to help text held in AlarmDescription objects, read from the
 * application's resource strings. The constructor fills the table once and registers a handler
 * that rebuilds it whenever the language manager reports a language change, so lookups after a
 * switch return freshly read resource text. AlarmLogger creates one decoder and calls
 * GetDescription for every alarm it logs.
 */
using Dorroro.Domain;
using Dorroro.IoCheckerApplication.Properties;
using Velteza.Common.Interfaces;
using System.Collections.Generic;

namespace Dorroro.IoCheckerApplication
{
    public class AlarmDecoder
    {

        public AlarmDecoder(ILanguageManager languageManager)
        {
            this.AlarmDescriptions = new Dictionary<int, AlarmDescription>();
            this.CreateAlarmDatabase();


            // The lambda captures this decoder, so it stays reachable as long as the language
            // manager holds the subscription. Log entries created before a switch keep the
            // AlarmDescription objects they were given, because the rebuild adds new objects
            // rather than changing the old ones.
            languageManager.LanguageChanged += (sender, args) =>
            {
                this.CreateAlarmDatabase();

            };
        }

        /// <summary>
        /// The same dictionary instance is kept across rebuilds; only its contents are cleared and
        /// refilled. AddDescription and GetDescription always use whichever instance the property
        /// holds at the time.
        /// </summary>
        public Dictionary<int, AlarmDescription> AlarmDescriptions { get; set; }


        /// <summary>
        /// Looks the alarm up by AlarmType alone. Unregistered types, such as 23 to 29 or anything
        /// above 31, yield a new default AlarmDescription instead of null, so the caller always
        /// gets an object back.
        /// </summary>
        public AlarmDescription GetDescription(AlarmInfo alarmInfo)
        {
            AlarmDescription description;
            if (this.AlarmDescriptions.TryGetValue(alarmInfo.AlarmType, out description))
                return description;
            else
                return new AlarmDescription();

        }

        /// <summary>
        /// Uses Dictionary.Add, so registering a type that is already present throws
        /// ArgumentException. Extra types added by callers are lost on the next language change,
        /// because the rebuild clears the table and restores only the built-in keys.
        /// </summary>
        public void AddDescription(int alarmType, string help)
        {

            this.AlarmDescriptions.Add(alarmType, new AlarmDescription(alarmType, help));
        }


        private void CreateAlarmDatabase()
        {
            // Clearing first is what lets the rebuild run again on a language change; without it
            // the first AddDescription would hit the existing key 1 and throw.
            this.AlarmDescriptions.Clear();
            this.AddDescription(1, Resources.Msg_IoCheckerApplication_AlarmDecoder_Diagnosis);
            this.AddDescription(2, Resources.Msg_IoCheckerApplication_AlarmDecoder_Process);
            this.AddDescription(3, Resources.Msg_IoCheckerApplication_AlarmDecoder_Pull);
            this.AddDescription(4, Resources.Msg_IoCheckerApplication_AlarmDecoder_Plug);
            this.AddDescription(5, Resources.Msg_IoCheckerApplication_AlarmDecoder_Status);
            this.AddDescription(6, Resources.Msg_IoCheckerApplication_AlarmDecoder_Update);
            this.AddDescription(7, Resources.Msg_IoCheckerApplication_AlarmDecoder_MediaRedundancy);
            this.AddDescription(8, Resources.Msg_IoCheckerApplication_AlarmDecoder_Supervisor);
            this.AddDescription(9, Resources.Msg_IoCheckerApplication_AlarmDecoder_Released);
            this.AddDescription(10, Resources.Msg_IoCheckerApplication_AlarmDecoder_PlugWrongSubmodule);
            this.AddDescription(11, Resources.Msg_IoCheckerApplication_AlarmDecoder_ReturnSubmodule);
            this.AddDescription(12, Resources.Msg_IoCheckerApplication_AlarmDecoder_DiagnosisDisappears);
            this.AddDescription(13, Resources.Msg_IoCheckerApplication_AlarmDecoder_MulticastMismatch);
            this.AddDescription(14, Resources.Msg_IoCheckerApplication_AlarmDecoder_PortDataChange);
            this.AddDescription(15, Resources.Msg_IoCheckerApplication_AlarmDecoder_SyncDataChanged);
            this.AddDescription(16, Resources.Msg_IoCheckerApplication_AlarmDecoder_IsochronousProblem);
            this.AddDescription(17, Resources.Msg_IoCheckerApplication_AlarmDecoder_NetworkComponentProblem);
            this.AddDescription(18, Resources.Msg_IoCheckerApplication_AlarmDecoder_TimeDataChanged);
            this.AddDescription(19, Resources.Msg_IoCheckerApplication_AlarmDecoder_FrameProblem);
            this.AddDescription(20, Resources.Msg_IoCheckerApplication_AlarmDecoder_MrpdProblem);
            this.AddDescription(21, Resources.Msg_IoCheckerApplication_AlarmDecoder_SystemRedundancy);
            this.AddDescription(22, Resources.Msg_IoCheckerApplication_AlarmDecoder_InterfaceMismatch);
            this.AddDescription(30, Resources.Msg_IoCheckerApplication_AlarmDecoder_RetrievalNotification);
            this.AddDescription(31, Resources.Msg_IoCheckerApplication_AlarmDecoder_PullModule);
        }
    }
}
