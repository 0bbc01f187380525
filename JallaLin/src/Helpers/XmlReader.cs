/*
 * Reads a timeout in seconds from an XML file. It falls back to 300 if loading fails, or if the
 * value is missing or not an integer.
 */
using System;
using System.Xml;

namespace JallaLin.Helpers
{
    internal class XmlReader
    {
        private const int DEFAULT_TIMEOUT = 300;

        private XmlDocument doc;
        private string path = "";

        public XmlReader(string path)
        {
            this.path = path;
            this.doc = new XmlDocument();
        }

        private void Load()
        {
            doc.Load(this.path);
        }

        public int GetTimeout()
        {
            try
            {
                // The file is loaded again on every call, so edits are picked up without creating
                // a new instance.
                this.Load();
                XmlNode timeoutNode = this.doc.DocumentElement.SelectSingleNode("/Timeout/Seconds");
                return int.Parse(timeoutNode.InnerText);
            }
            catch (Exception)
            {
                return DEFAULT_TIMEOUT;
            }
        }
    }
}
