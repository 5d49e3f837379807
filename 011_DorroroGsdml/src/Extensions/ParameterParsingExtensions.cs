/*
 * Fills a module parameter's allowed values and numeric bounds from GSDML allowed-values text and
 * the value item it targets. Each result is cached per file, so a repeat lookup skips the parsing.
 * ParseAllowedValues is the entry point. On a cache miss it either reads bounds from range text
 * with SetParameterBounds or filters the value item's assignments to the numbers that
 * GetAllowedValues expands from the text. All ParseAllowedValues calls share one static lock, so
 * they run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorroro.Gsdml.Cache;
using Dorroro.Gsdml.GsdmlParsers.Domain;
using Dorroro.Utilities.SerializableCollections;
using Velteza.Services.Interfaces;

namespace Dorroro.Gsdml.Extensions
{
    public static class ParameterParsingExtensions
    {
        /// <summary>
        /// Process-wide lock shared by every ParseAllowedValues call, so the cache lookup and the
        /// insertion after it happen without interleaving.
        /// </summary>
        private static object locker = new object();

        public static void  ParseAllowedValues(this ModuleParameter parameter, IGsdmlParserData data, string valueItemTarget, string allowedValuesText)
        {
            lock (locker)
            {
                try
                {
                    AllowedValuesCache cachedObject = null;
                    // The cache key is the allowed-values text, the value item target and the
                    // GSDML file path together. Without a caching manager, every call parses
                    // afresh.
                    if (data.CachingManager != null)
                        cachedObject = data.CachingManager.Get<AllowedValuesCache>().FirstOrDefault(x =>
                        x.AllowedValuesText.Equals(allowedValuesText) &&
                        x.ValueItemTarget.Equals(valueItemTarget) &&
                        x.GsdmlFileName.Equals(data.FileName.FilePath));

                    if (cachedObject != null)
                    {
                        parameter.LowerValueBound = cachedObject.LowerValueBound;
                        parameter.UpperValueBound = cachedObject.UpperValueBound;
                        // The cached dictionary is assigned as the parameter's AllowedValues, not
                        // merged into the values the parameter already had.
                        parameter.AllowedValues = cachedObject.CachedAllowedValues;
                    }
                    else
                    {
                        var cachedValue = new AllowedValuesCache(allowedValuesText, data.FileName.FilePath, valueItemTarget);

                        if (data.ParameterValues.ContainsKey(valueItemTarget))
                        {
                            var assignments = data.ParameterValues.GetValueItem(valueItemTarget).Assignments;
                            // Empty text keeps all assignments and sets no bounds. Non-empty text
                            // sets bounds when the value item has no assignments; otherwise it
                            // filters the assignments.
                            if (allowedValuesText.Length != 0)
                            {
                                if (!assignments.Any())
                                {
                                    SetParameterBounds(parameter, allowedValuesText);
                                    cachedValue.LowerValueBound = parameter.LowerValueBound;
                                    cachedValue.UpperValueBound = parameter.UpperValueBound;
                                }
                                else
                                {
                                    var allowedValues = allowedValuesText.GetAllowedValues();
                                    // For the text "1..3", only assignments whose Value is "1",
                                    // "2" or "3" stay.
                                    assignments = assignments.Where(a => allowedValues.Contains(a.Value)).ToList();
                                }
                            }

                            foreach (var item in assignments)
                            {
                                // Entries are keyed by description, so a later assignment with the
                                // same description overwrites an earlier one.
                                parameter.AllowedValues[item.Description] = item.Value;
                            }

                            cachedValue.CachedAllowedValues = parameter.AllowedValues;
                        }
                        else
                        {
                            SetParameterBounds(parameter, allowedValuesText);
                            cachedValue.LowerValueBound = parameter.LowerValueBound;
                            cachedValue.UpperValueBound = parameter.UpperValueBound;
                        }
                        // An entry is stored only when the text, file path, target and caching
                        // manager are all present, so no cached key part is null.
                        if (allowedValuesText != null)
                            if (data?.FileName?.FilePath != null)
                                if (valueItemTarget != null)
                                    if (data.CachingManager != null)
                                        data.CachingManager.Add<AllowedValuesCache>(cachedValue);
                    }
                }
                catch (Exception)
                {
                    // Any failure, such as non-numeric text in GetAllowedValues or Double.Parse,
                    // ends the call silently. The parameter keeps whatever was set before the
                    // failure, and nothing is cached.
                    return;
                }
            }
        }

        /// <summary>
        /// Same filtering as ParseAllowedValues without the cache or the lock. It maps description
        /// to value for each assignment whose value appears in the expanded text.
        /// </summary>
        public static SerializableDictionary<string, string> GetAllowedValues(this IGsdmlParserData data, string valueItemTargetId, string allowedValuesText)
        {
            var results = new SerializableDictionary<string, string>();
            var assignments = data.ParameterValues.GetValueItem(valueItemTargetId).Assignments;

            var limitedAllowedValues = allowedValuesText.GetAllowedValues();

            foreach (var item in assignments.Where(a => limitedAllowedValues.Contains(a.Value)).ToList())
            {
                results[item.Description] = item.Value;
            }

            return results;
        }
        
        public static void SetParameterBounds(this ModuleParameter parameter, string allowedValuesText)
        {
            // Only the first space-separated token that contains ".." sets the bounds, so "0..100
            // 200..300" gives 0 and 100. Text with no such token leaves the bounds unchanged.
            var boundValues = allowedValuesText.Split(' ').Where(a => a.Contains(".."));
            foreach (var compositeValue in boundValues)
            {
                var values = compositeValue.Split(new[] { ".." }, StringSplitOptions.RemoveEmptyEntries);
                // Invariant culture makes the dot the decimal separator, so "0.5..1.5" splits on
                // ".." into 0.5 and 1.5 whatever the machine locale.
                var minValue = Double.Parse(values[0], System.Globalization.CultureInfo.InvariantCulture);
                var maxValue = Double.Parse(values[values.Length - 1], System.Globalization.CultureInfo.InvariantCulture);
                parameter.LowerValueBound = minValue;
                parameter.UpperValueBound = maxValue;
                break;
            }
        }

        /// <summary>
        /// Expands the text into integer strings, so "1..3 7" gives "1", "2", "3" and "7". Each
        /// value passes through an int conversion, so "07" becomes "7". Empty or non-integer tokens
        /// throw FormatException.
        /// </summary>
        public static List<string> GetAllowedValues(this string allowedValuesText)
        {
            var results = new List<string>();
            var assignmentText = allowedValuesText.Split(' ');
            foreach (var value in assignmentText)
            {
                if (value.Contains(".."))
                {
                    var descriptions = value.Split(new[] { ".." }, StringSplitOptions.RemoveEmptyEntries);
                    var min = Convert.ToInt32(descriptions[0]);
                    var max = Convert.ToInt32(descriptions[descriptions.Length - 1]);
                    for (int i = min; i <= max; i++)
                    {
                        results.Add(i.ToString());
                    }
                }
                else
                {
                    var val = Convert.ToInt32(value);
                    results.Add(val.ToString());
                }
            }
            return results;
        }
    }
}
