/*
 * Holds a script and writes it as a numbered indirect PDF object whose dictionary marks the action
 * as JavaScript and carries the script text. The object number comes from the inherited id, so the
 * id must be assigned before Write runs.
 */
using System;
using Infragistics.Documents.Reports.PDF.Atoms;
namespace Infragistics.Documents.Reports.PDF
{
    internal class JavascriptAction : Action
    {
        private readonly string _script;

        public JavascriptAction(string script)
        {
            // Rejecting null here means Write never has to handle a missing script.
            if (script == null)
            {
                throw new ArgumentNullException("script");
            }

            _script = script;
        }

        public override void Write(Writer writer)
        {         
            writer.Write(_id);
            writer.Write(" 0 obj");
            writer.Write((byte)10);

            Atoms.Dictionary dict = new Atoms.Dictionary();
            dict.WrapBound = 1;

            dict.Add(new Atoms.Name("S"), new Atoms.Name("JavaScript"));
            // The script goes into a string atom under the JS key, beside the S entry that names
            // the action type.
            dict.Add(new Atoms.Name("JS"), new Atoms.String(_script));

            dict.Write(writer);
            writer.Write( (byte) 10 );

            writer.Write("endobj");
            writer.Write( (byte) 10 );
        }
    }
}
