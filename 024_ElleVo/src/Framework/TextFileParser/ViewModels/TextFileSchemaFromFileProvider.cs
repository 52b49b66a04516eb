/*
 * Loads, saves, imports and exports a TextFileSchema as JSON, and keeps the current file path and
 * schema in Path and Schema. The constructor reads the starting file. Import replaces both
 * properties from a file the user picks and raises SchemaChanged so editors can rebuild. Save and
 * Export write Schema to disk. Import, Export and Configure are Caliburn.Micro coroutines that
 * yield a dialog or screen result and then run their remaining steps, and read or write errors
 * appear as error message boxes.
 */
using Caliburn.Micro;
using ElleVo.Common.TextFile;
using ElleVo.Framework.Results;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;

namespace ElleVo.Framework.TextFileParser.ViewModels
{
    public class TextFileSchemaFromFileProvider : ITextFileSchemaProvider
    {
        public static TextFileSchemaFromFileProvider Default(string defaultPath)
        {
            return new TextFileSchemaFromFileProvider(defaultPath);
        }

        public TextFileSchemaFromFileProvider(string path)
        {
            Path = path;
            // Load assigns Schema only when the file exists and parses. A missing or unreadable
            // file leaves Schema null, so the fallback below supplies an empty schema.
            Load(Path);

            if (Schema == null)
                Schema = new TextFileSchema();
        }

        public string Path { get; private set; }
        public TextFileSchema Schema { get; private set; }
        public event EventHandler<EventArgs> SchemaChanged;

        /// <summary>
        /// Returns null for a path that does not exist, including an empty one, and for any read or
        /// parse failure after showing its message. Callers treat null as "keep the current
        /// schema".
        /// </summary>
        private static TextFileSchema LoadSchema(string path)
        {
            try
            {
                if (!File.Exists(path)) return null;

                using (var reader = new StreamReader(path))
                    return JsonConvert.DeserializeObject<TextFileSchema>(reader.ReadToEnd());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return null;
        }

        private void Load(string path)
        {
            var newSchema = LoadSchema(path);
            if (newSchema == null) return;

            Schema = newSchema;
            SchemaChanged?.Invoke(this, EventArgs.Empty);
        }

        private static void SaveAs(TextFileSchema schema, string path)
        {
            var serialized = JsonConvert.SerializeObject(schema);

            // File.Create truncates an existing file, so the serialized schema replaces its
            // previous contents entirely.
            using (StreamWriter w = new StreamWriter(File.Create(path)))
                w.Write(serialized);
        }

        public void Save()
        {
            try
            {
                SaveAs(Schema, Path);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public IEnumerable<IResult> Import()
        {
            var dlg = new OpenFileDialog
            {
                Title = "Text file Schema",
                Filter = "JSON files (*.json)|*.json",
                CheckPathExists = true,
            };
            yield return Show.CommonDialog(dlg);

            // Path and Schema are replaced only after a schema loads, so an empty or invalid pick
            // leaves both unchanged.
            var newSchema = LoadSchema(dlg.FileName);
            if (newSchema == null) yield break;

            Path = dlg.FileName;
            Schema = newSchema;
            SchemaChanged?.Invoke(this, EventArgs.Empty);
        }

        public IEnumerable<IResult> Export()
        {
            var dlg = new SaveFileDialog
            {
                DefaultExt = ".json",
                Filter = "Schema (*.json)|*.json",
            };
            yield return Show.CommonDialog(dlg);

            // A yield return cannot appear inside a catch block, so the exception is held here and
            // its message box is yielded after the try.
            Exception error = null;
            try
            {
                SaveAs(Schema, dlg.FileName);
            }
            catch (Exception ex)
            {
                error = ex;
            }

            if (error != null)
                yield return Show.MessageBox(error.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);

            Path = dlg.FileName;
        }

        public IEnumerable<IResult> Configure()
        {
            // The dictionary gives window settings for the dialog: it is hidden from the taskbar,
            // resizable and sized to its content.
            yield return Show.Screen(
                new TextFileSchemaFromFileProviderViewModel(this),
                null,
                new Dictionary<string, object>
                {
                    { "ShowInTaskbar", false },
                    { "ResizeMode", System.Windows.ResizeMode.CanResize },
                    { "SizeToContent", System.Windows.SizeToContent.WidthAndHeight }
                });
        }
    }
}
