/*
 * Collects the outcome of adding a batch of files: five lists of file names, sorted by what
 * happened to each file, plus a list of validation results. UnionWith merges two such outcomes
 * into a new object and only reads from both inputs.
 */
using System.Collections.Generic;
using System.Linq;

using Velteza.Common.Base;

namespace Dorroro.Gsdml {
    public class AddFilesResult {
        public AddFilesResult() {
            AddedFiles = new List<string>();
            UpdatedFiles = new List<string>();
            OlderFiles = new List<string>();
            OtherFiles = new List<string>();
            FailedFiles = new List<string>();
            ValidationResults = new List<Result>();
        }

        public List<string> AddedFiles { get; }

        public List<string> UpdatedFiles { get; }

        public List<string> OlderFiles { get; }

        public List<string> OtherFiles { get; }

        public List<string> FailedFiles { get; }

        public List<Result> ValidationResults { get; }

        /// <summary>
        /// A null otherResult throws as soon as its first list is read.
        /// </summary>
        public AddFilesResult UnionWith(AddFilesResult otherResult) {
            var result = new AddFilesResult();
            // Union drops duplicates within and across both lists, so a name present in either or
            // both appears once, in order of first appearance.
            result.AddedFiles.AddRange(AddedFiles.Union(otherResult.AddedFiles));
            result.UpdatedFiles.AddRange(UpdatedFiles.Union(otherResult.UpdatedFiles));
            result.OlderFiles.AddRange(OlderFiles.Union(otherResult.OlderFiles));
            result.OtherFiles.AddRange(OtherFiles.Union(otherResult.OtherFiles));
            result.FailedFiles.AddRange(FailedFiles.Union(otherResult.FailedFiles));
            // Concat keeps every validation result from both sides, duplicates included.
            result.ValidationResults.AddRange(ValidationResults.Concat(otherResult.ValidationResults));
            return result;
        }
    }
}
