/*
 * Migration settings for DocumentContext, with a Seed step that fills the tag list after
 * migrating.
 */
using ElleVo.Documents.Models;
using System;
using System.Data.Entity;
using System.Data.Entity.Migrations;

namespace ElleVo.Documents.Migrations
{
    internal sealed class Configuration : DbMigrationsConfiguration<DocumentContext>
    {
        public Configuration()
        {
            // With automatic migrations off, schema changes come only from explicit migration
            // classes such as AddTags and Update.
            AutomaticMigrationsEnabled = false;
        }

        /// <summary>
        /// AddOrUpdate matches on Name, so rerunning the seed finds the existing tag of that name
        /// instead of inserting a duplicate.
        /// </summary>
        protected override void Seed(ElleVo.Documents.Models.DocumentContext context)
        {
            // populate the tag table with some goodies
            context.Tags.AddOrUpdate(s => s.Name,
                new Tag() { Name = "Position" },
                new Tag() { Name = "Heading" },
                new Tag() { Name = "Inclination" },
                new Tag() { Name = "Offsets" },
                new Tag() { Name = "Results" },
                new Tag() { Name = "Occupations" },
                new Tag() { Name = "Metrology" },
                new Tag() { Name = "Construction" },
                new Tag() { Name = "Range Observations" },
                new Tag() { Name = "Attitude Observations" },
                new Tag() { Name = "Depth Observations" },
                new Tag() { Name = "Height" }
            );
        }
    }
}
