/*
 * XmlSerializer model of an appx package manifest that reads only the Id attribute of the
 * Application element; other manifest elements are ignored on deserialization.
 */
using System.Xml.Serialization;

namespace CodeBeautify
{
    /// <summary>
    /// AppxManifest.xml пакета (только Applications.Application.Id)
    /// </summary>
    [XmlRoot(ElementName = "Package", Namespace = "http://schemas.microsoft.com/appx/manifest/foundation/windows10")]
    public class Package
    {
        public Applications Applications { get; set; }
    }

    public class Applications
    {
        public Application Application { get; set; }
    }

    public class Application
    {
        [XmlAttribute]
        public string Id { get; set; }
    }
}
