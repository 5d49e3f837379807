/*
 * Holds the descriptive metadata of a group as XML attributes under a GroupInfo root. Each setter
 * stores its value and then raises a property-changed notification through AnpBase, so bound views
 * follow every change. Clone makes a deep copy by writing the object to XML in memory and reading
 * it back.
 */
using System;
using System.IO;
using System.Xml.Serialization;

using Sinetplan.Domain.Common;

namespace Sinetplan.Domain.Groups
{
   [Serializable]
   [XmlRoot(ElementName = "GroupInfo", DataType = "AnpGroupInfo")]
   public class AnpGroupInfo : AnpBase
   {
      /// <summary>
      /// Static, so it is built once for the type rather than per instance, because constructing an
      /// XmlSerializer is costly. Only Clone uses it.
      /// </summary>
      private static XmlSerializer _serializer = new XmlSerializer(typeof(AnpGroupInfo));

      private string subcategory;
      private string category;
      private string image;
      private string name;
      private int id;
      private string version;
      private string description;
      private string companyName;
      private string author;

      [XmlAttribute(AttributeName = "Id")]
      public int Id
      {
         get => id;
         set
         {
            id = value;
            OnPropertyChanged(nameof(Id));
         }
      }

      [XmlAttribute(AttributeName = "Name")]
      public string Name
      {
         get => name;
         set
         {
            name = value;
            OnPropertyChanged(nameof(Name));
         }
      }

      [XmlAttribute(AttributeName = "Version")]
      public string Version
      {
         get => version;
         set
         {
            version = value;
            OnPropertyChanged(nameof(Version));
         }
      }

      [XmlAttribute(AttributeName = "Image")]
      public string Image
      {
         get => image;
         set
         {
            image = value;
            OnPropertyChanged(nameof(Image));
         }
      }

      [XmlAttribute(AttributeName = "Category")]
      public string Category
      {
         get => category;
         set
         {
            category = value;
            OnPropertyChanged(nameof(Category));
         }
      }

      [XmlAttribute(AttributeName = "Subcategory")]
      public string Subcategory
      {
         get => subcategory;
         set
         {
            subcategory = value;
            OnPropertyChanged(nameof(Subcategory));
         }
      }

      [XmlAttribute(AttributeName = "Author")]
      public string Author
      {
         get => author;
         set
         {
            author = value;
            OnPropertyChanged(nameof(Author));
         }
      }

      [XmlAttribute(AttributeName = "CompanyName")]
      public string CompanyName
      {
         get => companyName;
         set
         {
            companyName = value;
            OnPropertyChanged(nameof(CompanyName));
         }
      }

      [XmlAttribute(AttributeName = "Description")]
      public string Description
      {
         get => description;
         set
         {
            description = value;
            OnPropertyChanged(nameof(Description));
         }
      }


      /// <summary>
      /// The copy carries only the state the serializer writes, such as the attributes above. Its
      /// setters raise property-changed notifications while it is being read back, but the new
      /// object has no subscribers yet.
      /// </summary>
      public AnpGroupInfo Clone()
      {
         AnpGroupInfo clone;
         using (var memoryStream = new MemoryStream())
         {
            _serializer.Serialize(memoryStream, this);

            // Serialize leaves the position at the end of the stream, so it is moved back to the
            // start before Deserialize reads.
            memoryStream.Position = 0;
            memoryStream.Seek(0, SeekOrigin.Begin);
            clone = (AnpGroupInfo)_serializer.Deserialize(memoryStream);
         }

         return clone;
      }
   }
}
