/*
 * Holds the cached allowed values of one parameter item, keyed by the allowed-values text, the
 * GSDML file name and the value-item target passed to the constructor. It implements ICachable so
 * a caching manager can store it. The dictionary starts empty, and the bounds stay null until a
 * caller sets them.
 */
using System;
using Dorroro.Utilities.SerializableCollections;
using Velteza.Services.Interfaces;

namespace Dorroro.Gsdml.Cache
{
    public class AllowedValuesCache : ICachable
    {
#region Constructor
        public AllowedValuesCache(string allowedValuesText, string gsdmlFileName, string valueItemTarget)
        {
            // Created here so callers can add entries right away without a null check; the key
            // strings are stored exactly as given.
            CachedAllowedValues = new SerializableDictionary<String , String>();
            AllowedValuesText = allowedValuesText;
            GsdmlFileName = gsdmlFileName;
            ValueItemTarget = valueItemTarget;
        }
        #endregion

        #region Properties
        public SerializableDictionary<string, string> CachedAllowedValues
        {
            get;
            set;
        }

        public object LowerValueBound
        {
            get;
            set;
        }

        public object UpperValueBound
        {
            get;
            set;
        }

        public string AllowedValuesText
        {
            get;
            set;
        }

        public string GsdmlFileName
        {
            get;
            set;
        }

        public string ValueItemTarget
        {
            get;
            set;
        }
        #endregion
    }
}
