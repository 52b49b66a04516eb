/*
 * Extends the template provider with adding and removing templates, adding template sources from
 * text items, and saving configuration; both events carry the affected template in their
 * arguments.
 */
using System;
using ElleVo.Common.Events;

namespace ElleVo.BigTextView.Models
{
    internal interface ITextTemplateService : ITextTemplateProvider
    {
        event EventHandler<EventArgs<TextTemplate>> TemplateAdded;
        event EventHandler<EventArgs<TextTemplate>> TemplateRemoved;

        void AddTemplate(TextTemplate templateToAdd);
        void RemoveTemplate(TextTemplate templateToRemove);
        void AddTemplateSource(TextItem templateSourceToAdd);
        void SaveConfig(string filePath = null);
    }
}
