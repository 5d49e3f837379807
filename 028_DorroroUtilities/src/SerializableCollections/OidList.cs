/*
 * Keeps an observable list of OidEntry items that is saved to and loaded from oid.xml in the
 * application folder through an XmlSerializer. Load returns an empty list when the file is
 * missing. Save overwrites the file. The lookups return the first entry with an exactly matching
 * Oid or Name, or null.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Dorroro.Utilities.SerializableCollections
{
	[Serializable]
	public class OidList
	{
		public OidList()
		{
			this.Oids = new ObservableCollection<OidEntry>();
		}

		public ObservableCollection<OidEntry> Oids { get; set; }

		public OidEntry GetEntryByOid(string oid)
		{
			return this.Oids.FirstOrDefault((OidEntry e) => e.Oid == oid);
		}

		public OidEntry GetEntryByName(string name)
		{
			return this.Oids.FirstOrDefault((OidEntry e) => e.Name == name);
		}

		public static OidList Load()
		{
			string path = Path.Combine(DorroroPath.DorroroAppPath, "oid.xml");
			OidList result;
			if (File.Exists(path))
			{
				XmlSerializer xmlSerializer = Velteza.Services.Xml.XmlService.CreateInstanceOfXmlSerializer(typeof(OidList));
				StreamReader streamReader = new StreamReader(path);
				// The reader is closed only after a successful deserialize; an exception here
				// leaves the file open.
				result = (OidList)xmlSerializer.Deserialize(streamReader);
				streamReader.Close();
			}
			else
			{
				result = new OidList();
			}
			return result;
		}

		public static void Save(OidList instance)
		{
			string path = Path.Combine(DorroroPath.DorroroAppPath, "oid.xml");
			XmlSerializer xmlSerializer = Velteza.Services.Xml.XmlService.CreateInstanceOfXmlSerializer(typeof(OidList));
			StreamWriter streamWriter = new StreamWriter(path);
			xmlSerializer.Serialize(streamWriter, 
			instance);
			streamWriter.Close();
		}
	}
}
