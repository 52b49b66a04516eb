using System;
using System.Collections.Generic;
using Caliburn.Micro;
using ElleVo.Common.TextFile;

namespace ElleVo.Framework.TextFileParser.ViewModels
{
    /// <summary>
    /// Supplies the schema of a text file (its delimiters and fields) and lets the user edit it.
    /// </summary>
    public interface ITextFileSchemaProvider
    {
        /// <summary>
        /// Where the schema is kept.
        /// </summary>
        string Path { get; }

        TextFileSchema Schema { get; }

        event EventHandler<EventArgs> SchemaChanged;

        void Save();

        /// <summary>
        /// Opens the schema editor.
        /// </summary>
        IEnumerable<IResult> Configure();
    }
}
