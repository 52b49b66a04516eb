/*
 * Chooses and builds the Background subclass for a file path or for saved XML.
 */
using System;
using System.IO;
using System.Xml.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.Backgrounds.Models
{
    internal static class BackgroundFactory
    {
        /// <summary>
        /// A null path gives null and a .shp path in any letter case throws; every other extension
        /// becomes an AutoCadBackground, whose constructor throws if the file is missing.
        /// </summary>
        public static Background Create(string fileName)
        {
            if (fileName == null)
                return null;

            var extension = Path.GetExtension(fileName);
            if (extension.ToLowerInvariant() == ".shp")
                throw new Exception("Please use GIS Module for shp files");
            
            return new AutoCadBackground(fileName);
        }

        public static Background Create(XElement element)
        {
            // The short name written by ToXElement is matched first; any other value is resolved
            // with Type.GetType, and an unmatched type throws NotImplementedException.
            var type = (string)element.Attribute("Type");

            if (type == nameof(AutoCadBackground))
            {
                var background = new AutoCadBackground(element);
                // Saved XML may name a file that is not present locally; in that case this throws
                // instead of returning a background.
                if (!File.Exists(background.FileName))
                    throw new ArgumentException(background.FileName + " does not exist.");
                return background;
            }
            else if (type == "ShapeFileBackground")
            {
                throw new Exception("Please use GIS Module to import SHP files");
            }

            var backgroundType = Type.GetType(type);
            if (backgroundType == typeof(AutoCadBackground))
                return new AutoCadBackground(element);
            
            if (backgroundType == typeof(ShapeFileBackground))
                return new ShapeFileBackground(element);

            throw new NotImplementedException();
        }
    }
}
