/*
 * Holds two flags for configuration change logging, one for file and one for database, and stores
 * them in an XML file in the local project config folder. Initialize must be called to load the
 * saved values. Each setter rewrites the whole file, but only when the value actually changes.
 */
using System.ComponentModel.Composition;
using System.IO;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Helpers;

namespace ElleVo.DataArchive.Models
{
    [Export(typeof(ConfigurationChangeLogSettings))]
    public class ConfigurationChangeLogSettings
    {
        internal const string ConfigFilename = "ConfigurationChangeLogging.xml";

        private bool logToFile;
        private bool logToDb;

        private ConfigurationChangeLogSettings()
        {
            // Database logging is on by default until a saved file is loaded.
            logToDb = true;
        }

        public void Initialize()
        {
            LoadConfig();
        }

        public bool LogToFile 
        { 
            get => logToFile;
            set
            {
                if(value == logToFile)
                    return;

                logToFile = value;
                SaveConfig();
            }
        }
        public bool LogToDb
        {
            get => logToDb;
            set
            {
                if (value == logToDb)
                    return;

                logToDb = value;
                SaveConfig();
            }
        }

        private string ConfigFilePath => Path.Combine(Config.LocalConfigProjectFolder, ConfigFilename);

        #region XML Serialization

        private void SaveConfig(string filePath = null)
        {
            filePath ??= ConfigFilePath;
            XDocumentHelper.SaveDocument(filePath, new XComment("4D Nav Data Archive"), ToXElement("ConfigurationChangeLogSettings"));
        }

        private void LoadConfig(string filePath = null)
        {
            filePath ??= ConfigFilePath;
            XDocumentHelper.LoadDocument(filePath, "ConfigurationChangeLogSettings", FromXElement);
        }

        private XElement ToXElement(XName name)
        {
            return new XElement(name, 
                new XElement("LogToFile", LogToFile),
                new XElement("LogToDb", LogToDb));
        }

        private void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            // A missing element reads as false, so a file without LogToDb turns database logging
            // off despite the constructor default. These lines assign the fields directly, so
            // loading does not trigger a save.
            logToFile = (bool?)element.Element("LogToFile") ?? default;
            logToDb = (bool?)element.Element("LogToDb") ?? default;
        }
        #endregion XmlSerialization
    }
}
