/*
 * Migrates settings from the older options file into the current options manager, then deletes the
 * older file so the migration runs only once.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Velteza.Services.Interfaces;
using Velteza.Services.IO;
using Velteza.Services.Options;

namespace Dorroro.Core.OptionsManagerV2
{
    public class OptionsUpgrade
    {
        private readonly IOptionsManagerV2 optionsManager;
        private readonly OldOptionsReader oldOptionsReader;

        public OptionsUpgrade(IOptionsManagerV2 optionsManager, OldOptionsReader oldOptionsReader)
        {
            this.optionsManager = optionsManager;
            this.oldOptionsReader = oldOptionsReader;
        }

        public void Upgrade()
        {
            if (!File.Exists(oldOptionsReader.AppDataOptionsFilePath))
            {
                return;
            }

            // Entries with an empty key or value, and lists with an empty key or no items, are
            // skipped; migrated keys overwrite any value already in the store.
            foreach (KeyValuePair<string, string> pair in oldOptionsReader.Options
                         .Where(o => !string.IsNullOrEmpty(o.Key) && !string.IsNullOrEmpty(o.Value)))
            {
                optionsManager.SetOptionValue(pair.Key, pair.Value);
            }

            foreach (KeyValuePair<string, List<string>> pair in oldOptionsReader.OptionLists.Where(o =>
                         !string.IsNullOrEmpty(o.Key) && o.Value.Any()))
            {
                optionsManager.SetOptionValue(pair.Key, pair.Value);
            }

            // Saving comes before deleting, so if SaveOptions throws the older file remains and
            // the next call retries the migration.
            optionsManager.SaveOptions();

            FileService.DeleteIfExists(oldOptionsReader.AppDataOptionsFilePath);
        }
    }
}
