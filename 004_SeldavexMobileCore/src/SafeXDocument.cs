/*
 * Parses a stream into an XDocument with DTD processing prohibited, so input containing a DOCTYPE
 * raises XmlException.
 */
namespace Seldavex.Mobile.Core
{
    using System.IO;
    using System.Xml;
    using System.Xml.Linq;

    public static class SafeXDocument
    {
        static readonly XmlReaderSettings SafeXmlReaderSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit };

        public static XDocument Load(Stream stream)
        {
            XDocument xdoc = null;
            // Disposing the reader leaves the stream open, so the caller keeps ownership of it.
            using (XmlReader r = XmlReader.Create(stream, SafeXmlReaderSettings))
            {
                xdoc = XDocument.Load(r);
            }

            return xdoc;
        }
    }
}
