/*
 * Owns the in-memory list of text templates and a separate list of template source items, and
 * persists the templates to a file in machine-scoped isolated storage. The constructor loads that
 * file immediately. Every loaded or added template goes through AddTemplate, which raises
 * TemplateAdded. RemoveTemplate raises TemplateRemoved, but only for a template that was present.
 * Saving writes a Config root holding a Templates element, and both load and save trace failures
 * rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Events;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;

namespace ElleVo.BigTextView.Models
{
    /// <summary>
    /// Exported through MEF under ITextTemplateService.
    /// </summary>
    [Export(typeof(ITextTemplateService))]
    class TextTemplateService : ITextTemplateService, ITextTemplateProvider
    {
        private List<TextTemplate> templates;
        private List<TextItem> templateSources;
        /// <summary>
        /// A bare file name, resolved inside the isolated store rather than the working directory.
        /// </summary>
        private string ConfigFilePath = "TextTemplates.xml";

        #region Constructor
        public TextTemplateService()
        {
            templates = new List<TextTemplate>();
            templateSources = new List<TextItem>();
            // Loading runs inside the constructor, so no handler can be attached yet, and the
            // TemplateAdded events raised while loading reach no one.
            LoadConfig();
        }
        #endregion

        #region Config
        public void SaveConfig(string filePath = null)
        {
            if (filePath == null) filePath = ConfigFilePath;
            try
            {
                // GetMachineStoreForDomain picks a store shared by all users of the machine,
                // scoped by assembly and domain.
                XDocumentHelper.SaveDocumentIsolated(
                    IsolatedStorageFile.GetMachineStoreForDomain(),
                    filePath, new XComment("4D Nav Text Template"), ToXElement("Config"));
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Failed to save text template config file: {ex.Message}");
            }
        }        
        private void LoadConfig(string filePath=null)
        {
            if (filePath == null) filePath = ConfigFilePath;
            try
            {
                XDocumentHelper.LoadDocumentIsolated(
                    IsolatedStorageFile.GetMachineStoreForDomain(),
                    filePath, "Config", FromXElement);
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Failed to load text template config file: {ex.Message}");
            }
        }

        private XElement ToXElement(XName name)
        {
            var element = new XElement(name);
            // With no templates, the Config element is written empty, without a Templates child.
            if (templates.Any())
            {
                var xtemplates = new XElement("Templates");
                foreach (var template in Templates)
                {
                    xtemplates.Add(template.ToXElement("Template"));
                }

                element.Add(xtemplates);
            }

            return element;
        }

        private void FromXElement(XElement element)
        {
            // A null element is ignored and leaves the list unchanged.
            if (element == null) return;

            // This local holds the Templates XML element and hides the templates field of the same
            // name. AddTemplate still writes to the field.
            var templates = element.Element("Templates");
            if (templates != null)
            {
                foreach (var template in templates.Elements("Template"))
                {
                    // Templates are appended, not replaced, so loading the same file twice would
                    // duplicate them.
                    AddTemplate(new TextTemplate(template));
                }
            }
        }
        #endregion

        public IEnumerable<TextTemplate> Templates => templates;

        public IEnumerable<TextItem> TemplateSources => templateSources;

        public void AddTemplate(TextTemplate templateToAdd)
        {
            templates.Add(templateToAdd);
            NotifyTemplateAdded(templateToAdd);
        }

        public void RemoveTemplate(TextTemplate templateToRemove)
        {
            // Removing a template that is not in the list does nothing and raises no event.
            if (templates.Contains(templateToRemove))
            {
                templates.Remove(templateToRemove);
                NotifyTemplateRemoved(templateToRemove);
            }
        }

        public void AddTemplateSource(TextItem templateSourceToAdd)
        {
            // Sources are neither deduplicated nor announced through an event.
            templateSources.Add(templateSourceToAdd);
        }

        public event EventHandler<EventArgs<TextTemplate>> TemplateAdded;
        public void NotifyTemplateAdded(TextTemplate template)
        {
            // The handler is copied to a local, so an unsubscribe between the null check and the
            // call cannot leave it null.
            var handler = TemplateAdded;
            if (handler != null)
            {
                // Exceptions from subscribers are swallowed, so AddTemplate never fails because of
                // them. A throwing handler still stops the remaining handlers in the invocation
                // list.
                try
                {
                    handler(this, new EventArgs<TextTemplate>(template));
                }
                catch
                {
                }
            }
        }

        public event EventHandler<EventArgs<TextTemplate>> TemplateRemoved;
        public void NotifyTemplateRemoved(TextTemplate template)
        {
            // Follows the same copy-and-swallow pattern as NotifyTemplateAdded.
            var handler = TemplateRemoved;
            if (handler != null)
            {
                try
                {
                    handler(this, new EventArgs<TextTemplate>(template));
                }
                catch
                {
                }
            }
        }
    }
}
