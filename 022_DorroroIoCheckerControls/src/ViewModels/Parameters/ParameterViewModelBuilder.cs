/*
 * Turns a module's configuration records into the grid view models that show its parameters.
 * BuildParameterStructure runs four steps in order: it tags parameters of multi-submodule modules
 * with their subslot, sorts each visible, non-reserved parameter into a channel grid or a plain
 * per-record grid, drops hidden parameters and empty groups from channel grids, and then expands
 * grids until about a hundred parameters are shown. Channel detection rests on four regexes that
 * the constructor builds from one key list. Two of them find channel numbers, either single or as
 * pairs, and two find the channel name that comes before those numbers. Matching a parameter's
 * identifier text against them decides its grid, its group and its channel columns.
 */
using Prism.Events;
using Dorroro.Domain;
using Dorroro.Domain.Gsdml;
using Velteza.Gsdml.Domain;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Dorroro.IoCheckerControls.ViewModels.Parameters
{
    public class ParameterViewModelBuilder
    {
        private readonly IEventAggregator eventAggregator;
        private readonly Dispatcher dispatcher;
        private readonly Func<bool> allowChanges;
        private string descriptionRegex = string.Empty;
        private string nameRegex = string.Empty;
        private string groupDescriptionRegex = string.Empty;
        private string groupNameRegex = string.Empty;
        private Regex channelNumberRegex = new Regex("");
        private Regex channelNameRegex = new Regex("");
        private Regex channelGroupNumberRegex;
        private Regex channelGroupNameRegex;
        private ParameterAllowedValuesAssigner parameterAssigner;
        /// <summary>
        /// This limit is soft because LimitExpand still expands the grid that crosses it, so more
        /// than this many parameters can end up expanded.
        /// </summary>
        private const int MaxExpandedParametersSoft = 100;

        /// <summary>
        /// Each key is added in exact form and in all lower case, followed either directly by
        /// digits or by spaces and then digits. Mixed forms such as 'cHannel' never match. Keys are
        /// inserted unescaped, so they act as regex syntax, and the '.' in 'Ch.' matches any
        /// character.
        /// </summary>
        public ParameterViewModelBuilder(ParameterAllowedValuesAssigner parameterAssigner, IEventAggregator eventAggregator, Func<bool> allowChanges)
        {
            this.parameterAssigner = parameterAssigner;
            this.eventAggregator = eventAggregator;
            // Captures the dispatcher of the thread that constructs the builder.
            dispatcher = Dispatcher.CurrentDispatcher;
            this.allowChanges = allowChanges;
            descriptionRegex = string.Empty;
            nameRegex = string.Empty;
            groupDescriptionRegex = string.Empty;
            groupNameRegex = string.Empty;
            foreach (var regEx in descriptionRegexKeys)
            {
                // The description patterns use lookbehind, so the match is only the number. For
                // the key 'Channel', the text 'Mode Channel 3' yields ' 3' with its leading space
                // kept, and int.TryParse later accepts that because surrounding whitespace is
                // allowed.
                descriptionRegex += "(?<=" + regEx + @")\d+|";
                descriptionRegex += "(?<=" + regEx.ToLower() + @")\d+|";
                descriptionRegex += "(?<=" + regEx + @") +\d+|";
                descriptionRegex += "(?<=" + regEx.ToLower() + @") +\d+";
                // The separator is left out after the last key only, so the alternation never ends
                // in an empty branch that would match at every position.
                descriptionRegex += descriptionRegexKeys.Last() == regEx ? string.Empty : "|";

                // Group numbers are two values joined by a comma; for example, 'Channel 0, 1'
                // yields ' 0, 1'. The next block adds the slash form, as in 'Channel 0 / 1'.
                groupDescriptionRegex += "(?<=" + regEx + @")\d+, +\d+|";
                groupDescriptionRegex += "(?<=" + regEx.ToLower() + @")\d+, +\d+|";
                groupDescriptionRegex += "(?<=" + regEx + @") +\d+, +\d+|";
                groupDescriptionRegex += "(?<=" + regEx.ToLower() + @") +\d+, +\d+";
                groupDescriptionRegex += descriptionRegexKeys.Last() == regEx ? string.Empty : "|";

                groupDescriptionRegex += "(?<=" + regEx + @")\d+ / +\d+|";
                groupDescriptionRegex += "(?<=" + regEx.ToLower() + @")\d+ / +\d+|";
                groupDescriptionRegex += "(?<=" + regEx + @") +\d+ / +\d+|";
                groupDescriptionRegex += "(?<=" + regEx.ToLower() + @") +\d+ / +\d+";
                groupDescriptionRegex += descriptionRegexKeys.Last() == regEx ? string.Empty : "|";

                // The name patterns keep the digits inside a lookahead, so the match is the key
                // itself; for example, 'Channel 3' yields 'Channel'.
                nameRegex += regEx + @"(?=\d+)|";
                nameRegex += regEx.ToLower() + @"(?=\d+)|";
                nameRegex += regEx + @"(?= +\d+)|";
                nameRegex += regEx.ToLower() + @"(?= +\d+)";
                nameRegex += descriptionRegexKeys.Last() == regEx ? string.Empty : "|";

                groupNameRegex += regEx + @"(?=\d+, +\d+)|";
                groupNameRegex += regEx.ToLower() + @"(?=\d+, +\d+)|";
                groupNameRegex += regEx + @"(?= +\d+, +\d+)|";
                groupNameRegex += regEx.ToLower() + @"(?= +\d+, +\d+)";
                groupNameRegex += descriptionRegexKeys.Last() == regEx ? string.Empty : "|";

                groupNameRegex += regEx + @"(?=\d+ / +\d+)|";
                groupNameRegex += regEx.ToLower() + @"(?=\d+ / +\d+)|";
                groupNameRegex += regEx + @"(?= +\d+ / +\d+)|";
                groupNameRegex += regEx.ToLower() + @"(?= +\d+ / +\d+)";
                groupNameRegex += descriptionRegexKeys.Last() == regEx ? string.Empty : "|";

                // This block has no lookahead, so the range is part of the match: 'CH0-3' matches
                // as a whole and becomes the channel name.
                groupNameRegex += regEx + @"(\d+-+\d+)|";
                groupNameRegex += regEx.ToLower() + @"(\d+-+\d+)|";
                groupNameRegex += regEx + @"( +\d+-+\d+)|";
                groupNameRegex += regEx.ToLower() + @"( +\d+-+\d+)";
                groupNameRegex += descriptionRegexKeys.Last() == regEx ? string.Empty : "|";
            }

            channelNumberRegex = new Regex(descriptionRegex);
            channelNameRegex = new Regex(nameRegex);
            channelGroupNumberRegex = new Regex(groupDescriptionRegex);
            channelGroupNameRegex = new Regex(groupNameRegex);
        }

        /// <summary>
        /// CreateParameters checks this once per parameter. Once it is true, every remaining
        /// parameter is skipped, and nothing in this class resets it.
        /// </summary>
        public bool IsCancellatioRequested { get; set; }

        /// <summary>
        /// Lets every grid release its own content before the collection itself is emptied.
        /// </summary>
        public void Clear(ObservableCollection<IParameterDataGridViewModel> parameterDataGrids)
        {
            foreach (var dataGrid in parameterDataGrids)
            {
                dataGrid.Clear();
            }

            parameterDataGrids.Clear();
        }

        /// <summary>
        /// Passes the cell, or null, to every grid so that each one clears its own selection.
        /// </summary>
        public void ClearSelection(ObservableCollection<IParameterDataGridViewModel> parameterDataGrids, DataGridCellInfo? dataGridCellInfo)
        {
            foreach (var dataGrid in parameterDataGrids)
            {
                dataGrid.ClearSelection(dataGridCellInfo);
            }
        }

        /// <summary>
        /// The order of the steps matters. The subslot tags set first are read by
        /// GetParameterIdentificator during creation, and LimitExpand counts parameters only after
        /// the hidden ones are gone. Grids that already exist in createdParameters with a matching
        /// name are reused.
        /// </summary>
        public void BuildParameterStructure(IDevice device, IModule module, ObservableCollection<IParameterDataGridViewModel> createdParameters)
        {
            ApplyModuleGroupFilter(module);
            CreateParameters(device, module, createdParameters);
            RemoveNotVisible(createdParameters);
            LimitExpand(createdParameters, MaxExpandedParametersSoft);
        }

        private void CreateParameters(IDevice device, IModule module, ObservableCollection<IParameterDataGridViewModel> createdParameters)
        {
            try
            {
                foreach (var submodule in module.Submodules)
                {
                    foreach (var record in submodule.ConfigurationRecords.Records.ToList())
                    {
                        foreach (var parameter in record.Parameters)
                        {
                            // Reserved parameters are skipped, and after cancellation so is every
                            // parameter. The loops keep running but add nothing.
                            if (!IsNotReservedParameter(parameter) || IsCancellatioRequested)
                            {
                                continue;
                            }

                            var parameterIdentificator = GetParameterIdentificator(parameter);
                            if (!parameter.Visible)
                            {
                                continue;
                            }

                            // SubExtension modules never get channel grids; all of their
                            // parameters go to the plain per-record grid.
                            if (module.Category != ModuleCategory.SubExtension)
                            {
                                // Either pattern sends the parameter to a channel grid keyed by
                                // record name and channel name. Inside that grid, it joins a group
                                // keyed by its description with the channel number stripped.
                                if (channelNumberRegex.IsMatch(parameterIdentificator) ||
                                    channelGroupNumberRegex.IsMatch(parameterIdentificator))
                                {
                                    var parameterChannelDataGridViewModel = GetParameterChannelDataGridViewModel(record.Name, parameter, createdParameters);
                                    var viewModel = BuildChannelParameterViewModel(device, module, parameter);
                                    var parameterGroup = GetParameterGroup(parameterChannelDataGridViewModel, module, viewModel.ParameterGroup);
                                    parameterGroup.Parameters.Add(viewModel);
                                    continue;
                                }
                            }

                            // Parameters without a channel number land in one grid per record name
                            // and module.
                            var parameterDataGridViewModel1 = GetParameterDataGridViewModel(module, record.Name, createdParameters);
                            var viewModel1 = BuildParameterViewModel(module, parameter);
                            parameterDataGridViewModel1.Parameters.Add(viewModel1);
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Returns true when TextId is empty or contains none of the reserved markers, ignoring
        /// case. For example, 'PAR_NotUsed_2' contains '_notused' and is excluded.
        /// </summary>
        private bool IsNotReservedParameter(ModuleParameter parameter)
        {
            return string.IsNullOrEmpty(parameter.TextId) || !reservedParametersTextId.Any(s => parameter.TextId.ToLowerInvariant().Contains(s.ToLowerInvariant()));
        }

        private void ApplyModuleGroupFilter(IModule module)
        {
            // Applies only to modules that are not BaseAdapter and have two or more submodules.
            // Every parameter first gets 'Subslot N'. A TextId that occurs exactly once across all
            // submodules then has its tag cleared, so only shared TextIds stay split by subslot.
            // The tag matches the 'Subslot' key, so for example 'Subslot 2' later becomes channel
            // 2.
            if (module.Category != ModuleCategory.BaseAdapter && module.Submodules.Count > 1)
            {
                module.Submodules.ToList().ForEach(sub =>
                {
                    sub.ConfigurationRecords.Records.SelectMany(r => r.Parameters).ToList().ForEach(p => p.ModuleGroup = $"Subslot {sub.SubslotNumber}");
                });

                module.Submodules.SelectMany(sub => sub.ConfigurationRecords.Records.SelectMany(r => r.Parameters)).ToList()
                                 .GroupBy(x => x.TextId)
                                 .Where(g => g.Count() == 1)
                                 .ToList()
                                 .ForEach(p => p.FirstOrDefault().ModuleGroup = String.Empty);
            }
        }

        /// <summary>
        /// Clears the subslot tags on every parameter of the module; a null module is ignored.
        /// </summary>
        private void RemoveModuleGroupFilter(IModule module)
        {
            if (module != null)
            {
                module.Submodules.SelectMany(sub => sub.ConfigurationRecords.Records.SelectMany(r => r.Parameters)).ToList().ForEach(p => p.ModuleGroup = String.Empty);
            }
        }

        /// <summary>
        /// Returns the group when it holds a channel number, using ModuleGroup first and Group
        /// second. Otherwise it returns 'Id Description TextId'. For example, a ModuleGroup of
        /// 'Subslot 1' wins, while an empty group or a group such as 'Settings' falls back to the
        /// joined text.
        /// </summary>
        private string GetParameterIdentificator(ModuleParameter parameter)
        {
            var parameterIdentificator = $"{parameter.Id} {parameter.Description} {parameter.TextId}";
            var group = string.IsNullOrEmpty(parameter.ModuleGroup) ? parameter.Group : parameter.ModuleGroup;
            var subGroup = string.IsNullOrEmpty(group) ? parameterIdentificator : group;
            if (channelNumberRegex.IsMatch(subGroup) || channelGroupNumberRegex.IsMatch(subGroup))
            {
                return subGroup;
            }

            return parameterIdentificator;
        }

        /// <summary>
        /// The group label is the description with the channel number removed, and the group
        /// pattern, applied second, wins; for example, 'Diagnostics Channel 3' becomes 'Diagnostics
        /// Channel'. The match is tested on the identifier but the removal runs on the description,
        /// so a number found only in a subslot tag leaves the description unchanged.
        /// </summary>
        private ParameterViewModel BuildChannelParameterViewModel(IDevice device, IModule module, ModuleParameter parameter)
        {
            var parameterIdentificator = GetParameterIdentificator(parameter);
            var channelIdentifier = ParseChannelIdentifiers(device, module, parameterIdentificator);
            var parameterGroup = parameter.Description;
            if (channelNumberRegex.IsMatch(parameterIdentificator))
            {
                parameterGroup = Regex.Replace(parameter.Description, descriptionRegex, string.Empty);
            }

            if (channelGroupNumberRegex.IsMatch(parameterIdentificator))
            {
                parameterGroup = Regex.Replace(parameter.Description, groupDescriptionRegex, string.Empty);
            }

            // Pairs of spaces are collapsed to one before the label is used as a group key in
            // GetParameterGroup.
            parameterGroup = parameterGroup.Replace("  ", " ");
            return new ParameterViewModel(eventAggregator) { Parameter = parameter, Channel = channelIdentifier, ParameterGroup = parameterGroup, Module = module, ParameterAssigner = parameterAssigner };
        }
        
        /// <summary>
        /// A group number overrides a single number. 'Channel 0, 1' also matches the single pattern
        /// at ' 0', so the group check must run second to keep both channels.
        /// </summary>
        private ParameterChannelIdentifiers ParseChannelIdentifiers(IDevice device, IModule module, string identificator)
        {
            var channelIdentifiers = new ParameterChannelIdentifiers();

            if (channelNumberRegex.IsMatch(identificator))
            {
                channelIdentifiers = ParseOneChannelIndex(device, module, identificator);
            }

            if (channelGroupNumberRegex.IsMatch(identificator))
            {
                channelIdentifiers = ParseGroupChannelIndex(device, module, identificator);
            }

            return channelIdentifiers;
        }

        /// <summary>
        /// Only the first match is used. The collection's ChannelDescription keeps any leading
        /// spaces, while the identifier's copy is trimmed. A digit run too large for int fails
        /// TryParse and adds no identifier.
        /// </summary>
        private ParameterChannelIdentifiers ParseOneChannelIndex(IDevice device, IModule module, string identificator)
        {
            var channelIdentifiers = new ParameterChannelIdentifiers();
            if (channelNumberRegex.IsMatch(identificator))
            {
                var match = channelNumberRegex.Match(identificator);
                channelIdentifiers.ChannelDescription = match.Value;
                if (int.TryParse(match.Value, out int channelIndex))
                {
                    var channelIdentifier = new ParameterChannelIdentifier();
                    channelIdentifier.ChannelIndex = channelIndex;
                    channelIdentifier.ChannelDescription = match.Value.Trim();
                    channelIdentifiers.Identifiers.Add(channelIdentifier);
                }
            }

            return channelIdentifiers;
        }

        /// <summary>
        /// Splits the match on ',' and '/' and keeps each part that parses. For example, ' 0 / 1'
        /// gives channels 0 and 1, with the descriptions '0' and '1'.
        /// </summary>
        private ParameterChannelIdentifiers ParseGroupChannelIndex(IDevice device, IModule module, string identificator)
        {
            var channelIdentifiers = new ParameterChannelIdentifiers();
            if (channelGroupNumberRegex.IsMatch(identificator))
            {
                var match = channelGroupNumberRegex.Match(identificator);
                var columnsNumber = match.Value.Split(new string[] { ",", @"/" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var columnNumber in columnsNumber)
                {
                    if (int.TryParse(columnNumber, out int channelIndex))
                    {
                        var channelIdentifier = new ParameterChannelIdentifier();
                        channelIdentifier.ChannelIndex = channelIndex;
                        channelIdentifier.ChannelDescription = columnNumber.Trim();
                        channelIdentifiers.Identifiers.Add(channelIdentifier);
                    }
                }
            }

            return channelIdentifiers;
        }

        /// <summary>
        /// Only the exact keys 'CH', '_' and 'Ch.' are replaced by the localized channel label. The
        /// comparison is case-sensitive, so 'ch' stays as it is.
        /// </summary>
        private string ReplaceChannelGroupName(string currentIdentifier)
        {
            if (currentIdentifier == "CH" || currentIdentifier == "_" || currentIdentifier == "Ch.")
            {
                return Properties.Resources.Msg_IoCheckerControls_ViewModels_Parameters_ParameterBuilder_Channel;
            }
            else
            {
                return currentIdentifier;
            }
        }
        
        private ParameterViewModel BuildParameterViewModel(IModule module, ModuleParameter parameter)
        {
            return new ParameterViewModel(eventAggregator) { Parameter = parameter, Module = module, ParameterAssigner = parameterAssigner };
        }

        /// <summary>
        /// Reuses the last channel grid whose record name and channel name both match, ignoring
        /// case, or else appends a new one. Group names get two trailing spaces, which keeps 'CH0-3
        /// ' apart from single-channel names. For single channels, 'DQ' anywhere in the identifier
        /// adds a prefix, as in 'DQ Channel'. When no name pattern matches, the new grid's channel
        /// name is empty.
        /// </summary>
        private ParameterChannelDataGridViewModel GetParameterChannelDataGridViewModel(string name, ModuleParameter parameter, ObservableCollection<IParameterDataGridViewModel> parameters)
        {
            var channelName = string.Empty;
            var parameterIdentificator = GetParameterIdentificator(parameter);
            if (channelGroupNameRegex.IsMatch(parameterIdentificator))
            {
                channelName = $"{ReplaceChannelGroupName(channelGroupNameRegex.Match(parameterIdentificator).Value)}  ";

                var parameterDataGridViewModel = parameters.LastOrDefault(x =>
                {
                    if (x is ParameterChannelDataGridViewModel parameterDataGridView)
                    {
                        return x.Name.ToLowerInvariant() == name.ToLowerInvariant() && parameterDataGridView.ChannelName.ToLowerInvariant() == channelName.ToLowerInvariant();
                    }

                    return false;
                }) as ParameterChannelDataGridViewModel;
                if (parameterDataGridViewModel != null)
                {
                    return parameterDataGridViewModel;
                }
            }
            else if (channelNameRegex.IsMatch(parameterIdentificator))
            {
                channelName = ReplaceChannelGroupName(channelNameRegex.Match(parameterIdentificator).Value);
                if (parameterIdentificator.Contains("DQ"))
                {
                    channelName = "DQ " + channelName;
                }

                var parameterDataGridViewModel = parameters.LastOrDefault(x =>
                {
                    if (x is ParameterChannelDataGridViewModel parameterDataGridView)
                    {
                        return x.Name.ToLowerInvariant() == name.ToLowerInvariant() && parameterDataGridView.ChannelName.ToLowerInvariant() == channelName.ToLowerInvariant();
                    }

                    return false;
                }) as ParameterChannelDataGridViewModel;
                if (parameterDataGridViewModel != null)
                {
                    return parameterDataGridViewModel;
                }
            }

            var parameterDataGrid = new ParameterChannelDataGridViewModel(allowChanges, 4) { Name = name, ChannelName = channelName };
            parameters.Add(parameterDataGrid);
            return parameterDataGrid;
        }

        /// <summary>
        /// Groups are reused per module instance and label, ignoring case. New groups are appended,
        /// so group order follows the order in which labels first appear.
        /// </summary>
        private ParameterGroupViewModel GetParameterGroup(ParameterChannelDataGridViewModel parameterChannelDataGridViewModel, IModule module, string parameterGroup)
        {
            var parameters = parameterChannelDataGridViewModel.Parameters;
            var parameterGroupViewModel = parameters.FirstOrDefault(p => p.Module == module && p.ParameterGroup.ToLowerInvariant().Equals(parameterGroup.ToLowerInvariant()));
            if (parameterGroupViewModel == null)
            {
                parameterGroupViewModel = new ParameterGroupViewModel(module, parameterGroup);
                parameters.Add(parameterGroupViewModel);
            }

            return parameterGroupViewModel;
        }

        /// <summary>
        /// Plain grids match by exact name and the same module instance, whereas channel grids
        /// ignore case and ignore the module.
        /// </summary>
        private ParameterDataGridViewModel GetParameterDataGridViewModel(IModule module, string name, ObservableCollection<IParameterDataGridViewModel> parameters)
        {
            var parameterDataGridViewModel = parameters.LastOrDefault(x =>
            {
                if (x is ParameterDataGridViewModel parameterDataGrid)
                {
                    return parameterDataGrid.Name == name && parameterDataGrid.Module == module;
                }

                return false;

            }) as ParameterDataGridViewModel;

            if (parameterDataGridViewModel != null)
            {
                return parameterDataGridViewModel;
            }

            var parameterDataGrid = new ParameterDataGridViewModel() { Name = name, Module = module };
            parameters.Add(parameterDataGrid);
            return parameterDataGrid;
        }

        /// <summary>
        /// Only channel grids are pruned: hidden parameters are removed first, then any groups left
        /// empty. The ToList copies let the loops remove items from the collections they walk.
        /// </summary>
        private void RemoveNotVisible(ObservableCollection<IParameterDataGridViewModel> viewModels)
        {
            foreach (var viewModel in viewModels)
            {
                if (viewModel is ParameterChannelDataGridViewModel channelParameterDataGridViewModel)
                {
                    foreach (var parameterGroup in channelParameterDataGridViewModel.Parameters.ToList())
                    {
                        foreach (var parameter in parameterGroup.Parameters.ToList())
                        {
                            if (!parameter.Parameter.Visible)
                            {
                                parameterGroup.Parameters.Remove(parameter);
                            }
                        }

                        if (!parameterGroup.Parameters.Any())
                        {
                            channelParameterDataGridViewModel.Parameters.Remove(parameterGroup);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Order in the alternation follows this array. Each key is used both as written and in
        /// lower case.
        /// </summary>
        private static string[] descriptionRegexKeys =
        {
            "O-channel",
            "I-channel",
            "Channel",
            "Kanal",
            "Port",
            "Sensor supply",
            "Geberversorgung",
            "C",
            "CH",
            "_",
            "Ch.",
            "CH..",
            "Subslot",
            "chgr"
        };

        /// <summary>
        /// Each marker is matched as a substring of TextId, ignoring case.
        /// </summary>
        private static string[] reservedParametersTextId =
        {
            @"_Reserved",
            @"_NOTUSED",
            @"_DUMMY_PAR"
        };

        /// <summary>
        /// Expands grids in order while the running total is still under the limit, so the grid
        /// that crosses the limit is expanded too. For example, grids of 60, 50 and 10 with a limit
        /// of 100 expand the first two (110) and leave the third untouched. Grids past the limit
        /// are left as they are, not collapsed.
        /// </summary>
        private void LimitExpand(ObservableCollection<IParameterDataGridViewModel> input, int softLimit)
        {
            var totalCount = 0;
            foreach (var item in input)
            {
                if (totalCount < softLimit)
                {
                    totalCount += item.TotalParameters;
                    item.IsExpanded = true;
                }
            }
        }
    }
}
