/*
 * Serializable list of OidEntry items, stored as oid.xml in a given directory, with lookups by OID
 * or by name. Load returns an empty list when the file is missing or cannot be read. It also
 * strips one leading dot from each loaded OID, so entries compare against dot-free strings. Save
 * writes an instance back under the same file name.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Dorroro.Utilities.SerializableCollections;
using Velteza.Services.Xml;

namespace Dorroro.Scanner.Snmp.OidLists
{
    [Serializable]
    public class OidList
    {
        public OidList()
        {
            // Starts with an empty collection, so a new instance and the fallback returned by Load
            // never have a null Oids.
            Oids = new ObservableCollection<OidEntry>();
        }

        public ObservableCollection<OidEntry> Oids { get; set; }

        public OidEntry GetEntryByOid(string oid)
        {
            // Returns the first exact, case-sensitive match, or null. ".1.3.6" does not match
            // "1.3.6", which is why Load strips the dot.
            return Oids.FirstOrDefault(e => e.Oid == oid);
        }

        public OidEntry GetEntryByName(string name)
        {
            return Oids.FirstOrDefault(e => e.Name == name);
        }

        public static OidList Load(string oidDirectory)
        {
            string filePath = Path.Combine(oidDirectory, "oid.xml");

            if (File.Exists(filePath))
            {
                try
                {
                    XmlSerializer serializer = XmlService.CreateInstanceOfXmlSerializer(typeof(OidList));

                    var reader = new StreamReader(filePath);
                    OidList oidList = (OidList)serializer.Deserialize(reader);
                    reader.Close();

                    foreach (OidEntry entry in oidList.Oids)
                    {
                        // Removes only one leading dot: ".1.3.6" becomes "1.3.6", and "1.3.6" is
                        // unchanged. An entry with a null Oid throws here, and the catch then
                        // discards the whole list.
                        entry.Oid = entry.Oid.StartsWith(".") ? entry.Oid.Substring(1) : entry.Oid;
                    }

                    return oidList;
                }
                catch (Exception)
                {
                    // Any failure during reading or dot-stripping gives an empty list instead of
                    // an exception.
                    return new OidList();
                }
            }
            else
            {
                return new OidList();
            }
        }

        /// <summary>
        /// Overwrites oid.xml. Unlike Load, errors from creating or writing the file reach the
        /// caller.
        /// </summary>
        public static void Save(string oidDirectory, OidList instance)
        {
            string filePath = Path.Combine(oidDirectory, "oid.xml");

            XmlSerializer serializer = XmlService.CreateInstanceOfXmlSerializer(typeof(OidList));

            var writer = new StreamWriter(filePath);
            serializer.Serialize(writer, instance);
            writer.Close();
        }
    }
}
