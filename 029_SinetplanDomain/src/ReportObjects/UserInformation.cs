/*
 * Holds the author and company details written as UserInformation in the report; PathToCompanyLogo
 * stores a file path, not image data. The constructor starts every field as an empty string, so
 * each element is written even when blank.
 */
using System.Xml.Serialization;

namespace Sinetplan.Domain.ReportObjects
{
    [System.Serializable]
    [XmlRoot("UserInformation")]
    public class UserInformation
    {
        public UserInformation()
        {
            CompanyName = string.Empty;
            PathToCompanyLogo = string.Empty;
            Author = string.Empty;
            ContactDetails = string.Empty;
        }

        [XmlElement(ElementName = "CompanyName")]
        public string CompanyName { get; set; }

        [XmlElement(ElementName = "PathToCompanyLogo")]
        public string PathToCompanyLogo { get; set; }

        [XmlElement(ElementName = "Author")]
        public string Author { get; set; }

        [XmlElement(ElementName = "ContactDetails")]
        public string ContactDetails { get; set; }
    }
}
