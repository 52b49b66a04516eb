/*
 * Turns one stored fix into report text by filling @-placeholders in the query's repeated
 * template, and a static helper does the same for a header or footer template over a time range.
 * FormatLineAsync first writes the fix's images as PNG files under saveFolder. It then replaces
 * placeholders with the fix's name, description and creation time, the caller's preformatted
 * values, the relative image paths and finally the fix attributes. Where two of these share a key,
 * the earlier pass wins because its placeholder is already gone.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ElleVo.Common;
using ElleVo.Common.Time;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.QuickFix.Models;
using ElleVo.NavViewCore.Attributes.Models;

namespace ElleVo.DataArchive.QuickFix.ViewModels
{
    internal class FixReportBuilder
    {
        private readonly QuickFixQueryConfig config;
        private readonly Fix fix;
        private readonly DataArchiveContext context;
        /// <summary>
        /// Supplies the configured image sources, used here only to decide whether images must be
        /// loaded at all.
        /// </summary>
        private readonly QuickFixConfig quickFixConfig;

        public static string FormatHeaderFooter(
            string sourceName,
            string sourceDescription,
            QuickFixQueryConfig config,
            string template,
            DateTime minTime, DateTime maxTime)
        {
            return template
                .Replace("@" + Models.QuickFix.ProjectNameAttribute, Config.ProjectName)
                .Replace("@" + Models.QuickFix.SourceNameAttribute, sourceName)
                .Replace("@" + Models.QuickFix.SourceDescriptionAttribute, sourceDescription)
                .Replace("@" + Models.QuickFix.QueryNameAttribute, config.Name)
                .Replace("@" + Models.QuickFix.QueryDescriptionAttribute, config.Description)
                .Replace("@" + Models.QuickFix.MinTimeAttribute, minTime.ToUserString())
                .Replace("@" + Models.QuickFix.MaxTimeAttribute, maxTime.ToUserString());
        }

        public FixReportBuilder(
            DataArchiveContext context,
            Fix fix,
            QuickFixQueryConfig config,
            QuickFixConfig quickFixConfig,
            Dictionary<string, string> formattedFixData)
        {
            this.quickFixConfig = quickFixConfig;
            this.config = config;
            this.context = context;
            TimeStamp = fix.UtcTimeCreated;
            this.fix = fix;
            FormattedFixData = formattedFixData;
        }

        public DateTime TimeStamp { get; set; }

        public Dictionary<string, string> FormattedFixData { get; set; }

        /// <summary>
        /// The path is relative to the save folder, so the text put into the report stays valid
        /// when the whole folder moves. The file name is the fix creation time to the second plus
        /// the template name, so the same template on two fixes created in the same second maps to
        /// one file, which File.Create overwrites.
        /// </summary>
        private static string GetImageRelativePath(
            Fix fix,
            FixImage image)
        {
            return Path.Combine(
                "Images",
                $"{fix.UtcTimeCreated:yyyyMMdd-HHmmss}_{image.TemplateName}.png");
        }

        public async Task<string> FormatLineAsync(string saveFolder)
        {
            Dictionary<string, string> imagePaths = new Dictionary<string, string>();

            // Images are loaded and written only when some configured image source's template name
            // occurs in the repeated template. Otherwise the image steps are skipped and image
            // placeholders stay in the text as they are.
            if (quickFixConfig.ImageSources.Any(s => config.RepeatedTemplate.Contains(s.TemplateName)))
            {

                if (fix.Images == null)
                {
                    // Loads the Images navigation explicitly while it is still null, which costs
                    // one extra database query for this fix.
                    await context.Entry(fix).Collection(b => b.Images).LoadAsync();
                }

                if (fix.Images != null)
                {
                    foreach (FixImage image in fix.Images)
                    {
                        // Only images whose @TemplateName placeholder appears in the template are
                        // written to disk.
                        if (config.RepeatedTemplate.Contains($"@{image.TemplateName}"))
                        {
                            string imageRelativePath = GetImageRelativePath(fix, image);
                            string imageFilePath = Path.Combine(saveFolder, imageRelativePath);

                            string imageDir = Path.GetDirectoryName(imageFilePath);
                            if (!Directory.Exists(imageDir))
                            {
                                Directory.CreateDirectory(imageDir);
                            }

                            using (FileStream fs = File.Create(imageFilePath))
                            {
                                using (MemoryStream ms = new MemoryStream(image.Data))
                                {
                                    await ms.CopyToAsync(fs);
                                }
                            }

                            // Add throws if one fix has two images with the same template name,
                            // and by then the second file has already been written.
                            imagePaths.Add(image.TemplateName, imageRelativePath);
                        }
                    }
                }
            }

            string formattedFix = config.RepeatedTemplate;

            Dictionary<string, string> replacements = new Dictionary<string, string>
            {
                { Models.QuickFix.FixNameAttribute, fix.Name},
                { Models.QuickFix.FixDescriptionAttribute, fix.Description},
                { Models.QuickFix.FixTimeStampAttribute, fix.UtcTimeCreated.ToUserString() },
            };

            foreach (KeyValuePair<string, string> r in replacements)
            {
                formattedFix = formattedFix.Replace($"@{r.Key}", r.Value);
            }

            foreach (KeyValuePair<string, string> finfo in FormattedFixData)
            {
                formattedFix = formattedFix.Replace($"@{finfo.Key}", finfo.Value);
            }

            foreach (KeyValuePair<string, string> image in imagePaths)
            {
                formattedFix = formattedFix.Replace($"@{image.Key}", image.Value);
            }

            foreach (FixAttribute attribute in FixAttributeHelpers.FromDbToFixAttribute(fix.Attributes))
            {
                formattedFix = formattedFix.Replace($"@{attribute.Header}", attribute.Value);
            }
            return formattedFix;
        }
    }
}
