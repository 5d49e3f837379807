using System.Xml.Serialization;
using Dorroro.Utilities;

namespace Dorroro.Gsdml.Interfaces
{
    /// <summary>
    /// Interface für die Verwaltung von Produktbildern
    /// </summary>
    public interface IGsdmlImageParser
    {
        /// <summary>
        ///  Setzt ein Verzeichnis als Root-Ordner der zugehörigen Bilderliste und läd alle Elemente in dieses Verzeichnis in die Liste.
        /// </summary>
        /// <param name="directory"></param>
        void LoadImages(string directory);

        /// <summary>
        /// Speichert alle Bilder die in der Interneinliste stehen im
        /// übergebenen Zielpfad als bmp ab.
        /// </summary>
        /// <param name="directory">Pfad in das die Bilder geschrieben werden sollen.</param>
        void SaveImages(string directory);

        /// <summary>
        /// Fügt ein neues Bild aus einer Datei an das Root-Verzeichnis der Bilder an und löscht vorhandene bilder aus der Liste.
        /// </summary>
        /// <param name="directory">Pfad der Bensodaten</param>
        /// <param name="newImage"></param>
        void AddImage(string directory, IGsdmlImage newImage);

        /// <summary>
        /// Sucht ein Bild zu einem bestimmten Device und Bestellnummer.
        /// </summary>
        /// <param name="vendorId">Hersteller Id</param>
        /// <param name="deviceId">Geräte Id</param>
        /// <param name="orderNumber">Bestellnummer des Geräts</param>
        /// <returns>gibt den Dateinamen der Datei zurück in der das Bild gespeichert wird. Leer wenn Bild nicht vorhanden ist.</returns>
        string GetImage(string vendorId, string deviceId, string orderNumber);
    }//EndOfInterface

}
