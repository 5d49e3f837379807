using Velteza.Common.Extensions;
using Velteza.Gsdml.Domain;
using Velteza.Gsdml.Domain.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Dorroro.Domain.Gsdml
{
    // Ein Gerät wird hier aus Sicht von Dorroro beschrieben, d.h. es kommen hier nur Daten rein, die auch
    // von Dorroro benötigt werden. Im Falle von z.B. Velteza.Gsdml ist ein Gerät deutlich umfangreicher beschrieben.

    public class GsdmlDevice : IGsdmlDevice, IEquatable<GsdmlDevice>, INotifyPropertyChanged
    {
        #region IGsdmlDevice Members

        //Velteza legt alle IDs in hex-Format (z.B. "0x8B") an. Für PROFI-KEY müssen sie in Integer konvertiert werden
        ushort IGsdmlDevice.VendorId
        {
             // Reads the hex string, not VendorIdUInt, so it reflects whichever VendorId string
             // was last assigned.
             get { return VendorId.ConvertHexToUShort(); }
             set 
            {
                // The hex string and the numeric copy are set together. Setting the public
                // VendorId directly leaves VendorIdUInt unchanged.
                VendorId = value.ConvertToHex4(true);           
                VendorIdUInt = value;
            }
        }
        //Velteza legt alle IDs in hex-Format (z.B. "0x8B") an. Für PROFI-KEY müssen sie in Integer konvertiert werden
        ushort IGsdmlDevice.DeviceId
        { 
            get { return DeviceId.ConvertHexToUShort(); }
            set 
            {
                // Keeps DeviceId and DeviceIdUInt in step, as with VendorId.
                DeviceId = value.ConvertToHex4(true);
                DeviceIdUInt = value;
            }
        }

        string IGsdmlDevice.InfoText
        {
            get 
            {
                return InfoText;
            }
            
            set 
            {
                InfoText = value;

            }
        }

        /// <summary>
        /// Liste aller bestellbaren Geräte, erstellt aus den ProfileModuleSpecification-Tags. Sortiert nach Ids
        /// </summary>
        IList<string> IGsdmlDevice.OrderNumbers
        {
            get 
            {
                return OrderNumbers;
            }
            
            set 
            {
                // ToList builds a new list, so later changes to the caller's list do not reach
                // this device. The public OrderNumbers setter keeps the given reference instead.
                OrderNumbers = value.Cast<string>().ToList(); 
            }
        }

        /// <summary>
        /// Dateiname mit Pfadangabe der GSD/GSDML Datei
        /// </summary>
        public string FilePath
        {
            get 
            {
                return FileName;
            }

            set 
            {
                FileName = value;
            }
        }

        #endregion

        /// <summary>
        /// Fällt derzeit für Scanner nicht ins GsdmlDevice
        /// </summary>
        public string VendorId { get; set; }
        /// <summary>
        /// Fällt derzeit für Scanner nicht ins GsdmlDevice
        /// </summary>
        public string DeviceId { get; set; }
        public uint VendorIdUInt { get; set; }
        public uint DeviceIdUInt { get; set; }
        public bool IsAddOn { get; set; }
        public string InfoText { get { return infoText;} set { infoText = value; } }
        /// <summary>
        /// Hauptfamilie des Gerätes, auch als DeviceFamily bezeichnet.
        /// Taucht im Fenster links als Baum-Hauptkategorie auf
        /// </summary>
        public string MainFamily { get; set; }
        /// <summary>
        /// Produktfamilie des Gerätes, auch normal als Family bezeichnet.
        /// Taucht zusammen mit der DeviceFamily in der linken Verzeichnisstruktur auf.
        /// </summary>
        public string ProductFamily { get; set; }
        public string VendorName { get; set; }
        public string FileName { get; set; }
        /// <summary>
        /// Äquivalent des Timestamps in Velteza.
        /// </summary>
        public DateTime FileDate { get; set; }
        public string DeviceImage { get; set; }
        public string DeviceName { get; set; }
        public string InfoTextId { get; set; }
        /// <summary>InfoText des GSDML-Gerätes. Achtung: Der Infotext resp. seine Referenz ist mehrsprachig!</summary>
        private string infoText;
        /// <summary>
        /// Liste aller bestellbaren Geräte, erstellt aus den ProfileModuleSpecification-Tags. Sortiert nach Ids
        /// </summary>
        private IList<string> orderNumbers = new List<string>();
        public IList<string> OrderNumbers {            
            get {
                return orderNumbers;
            }
            set {
                orderNumbers = value; 
            }
        }

        #region IEquatable<GsdmlDevice> Members

        public bool Equals(GsdmlDevice other)
        {
            return PublicInstancePropertiesEqual(this, other);   
        }
        public override bool Equals(object obj)
        {
            // For a null argument, object.Equals returns false.
            if (obj == null)
                return base.Equals(obj);

            if (!(obj is GsdmlDevice))
                return false;

            return Equals(obj as GsdmlDevice);

        }
        public override int GetHashCode()
        {
            // Uses four of the compared properties, so devices that Equals accepts always get the
            // same hash.
            return (DeviceId == null ? 0 : DeviceId.GetHashCode()) ^ FileDate.GetHashCode() ^ (FileName == null ? 0 : FileName.GetHashCode()) ^ (InfoText == null ? 0 : InfoText.GetHashCode());
        }
        private static bool PublicInstancePropertiesEqual<T>(T self, T to, params string[] ignore) where T : class
        {
            if(self != null && to != null)
            {
                Type type = typeof(T);
                List<string> ignoreList = new List<string>(ignore);
                // Every public instance property takes part, including FilePath, which reads
                // FileName again, and the string VendorId/DeviceId next to their numeric copies.
                foreach(System.Reflection.PropertyInfo pi in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (!ignoreList.Contains(pi.Name))
                    {
                        object selfValue = type.GetProperty(pi.Name).GetValue(self, null);
                        object toValue = type.GetProperty(pi.Name).GetValue(to, null);
                        // Boxed value-type properties are never the same reference, so they always
                        // reach Equals. Only references that are identical or both null skip it,
                        // and a null here with a non-null other counts as unequal.
                        if (selfValue != toValue)
                        {
                            if (selfValue == null || !(selfValue.Equals(toValue) || Dorroro.Utilities.Extensions.CollectionExtensions.CollectionsEqual(selfValue, toValue))) 
                            {
                                return false;
                            }                            
                        }
                    }
                }
                return true;
            }
            // When either side is null, the devices are equal only if both are null.
            return self == to;
        }
        
        #endregion

        #region Aus Velteza übernommen

	    public void UpdateData()
	    {
		    // Only InfoText is announced. No property setter raises PropertyChanged.
		    NotifyPropertyChanged("InfoText");
	    }
	    
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string info)
        {
            // A local copy keeps an unsubscribe between the null check and the call from leaving a
            // null handler.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(info));
            }
        }

	    #endregion

    }
}
