/*
 * Saves and loads one object's settings as a named XML element in a config file. It saves again
 * whenever the given notifier raises ConfigChanged. The constructor subscribes to that event and
 * Dispose unsubscribes; until Dispose is called, each notification triggers a save. Exceptions
 * from saving or loading are traced and swallowed, so callers get no signal.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml.Linq;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;

namespace ElleVo.Common
{
    public class ConfigXmlSerializer : IDisposable
    {
        readonly string configFileName;
        readonly string elementName;
        readonly IConfigChanged changeNotifier;
        readonly IXSerializable serializer;
        string configFilePath;

        public ConfigXmlSerializer(IConfigChanged changeNotifier, IXSerializable serializer, string configFileName, string elementName, string configFilePath = null)
        {
            this.serializer = serializer;
            this.changeNotifier = changeNotifier;
            this.configFileName = configFileName;
            this.elementName = elementName;
            // A null folder means the shared local config folder is used.
            this.configFilePath = configFilePath;

            changeNotifier.ConfigChanged += OnConfigChanged;
        }

        void OnConfigChanged(object sender, EventArgs e)
        {
            SaveConfig();
        }

        /// <summary>
        /// Resolved on every call, so the file location follows Config.LocalConfigProjectFolder at
        /// save or load time when no folder was given.
        /// </summary>
        string ConfigFilePath
        {
            get
            {
                if (configFilePath == null)
                {
                    return Path.Combine(Config.LocalConfigProjectFolder, configFileName);
                }
                else
                {
                    return Path.Combine(configFilePath, configFileName);
                }
            }
        }

        public void SaveConfig()
        {
            try
            {
                // Writes the serializer's element under elementName, preceded by a fixed XML
                // comment.
                XDocumentHelper.SaveDocument(ConfigFilePath, new XComment("4D Nav Configuration"), serializer.ToXElement(elementName));
            }
            catch (Exception e)
            {
                Trace.WriteLine("Failed to save " + elementName + " config: " + e.Message);
            }
        }

        public void LoadConfig()
        {
            try
            {
                // Passes FromXElement as the callback for the element named elementName.
                XDocumentHelper.LoadDocument(ConfigFilePath, elementName, serializer.FromXElement);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Failed to Load  " + elementName + " config: " + e.Message);
            }
        }

        public void Dispose()
        {
            // Without this the notifier keeps a reference to this instance and keeps triggering
            // saves.
            changeNotifier.ConfigChanged -= OnConfigChanged;
        }
    }
}
