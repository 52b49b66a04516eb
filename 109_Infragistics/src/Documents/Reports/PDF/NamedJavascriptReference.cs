/*
 * Writes a names dictionary that pairs one fixed label with a reference to a single JavaScript
 * action, so a PDF reader can look the script up by name. The action itself is written as its own
 * object; this object only points to it through a Reference built from the action instance.
 */
using System;

using Infragistics.Documents.Reports.PDF.Atoms;

namespace Infragistics.Documents.Reports.PDF
{
    internal class NamedJavascriptReference : Object
    {
        private readonly JavascriptAction _javascriptAction;

        public NamedJavascriptReference(JavascriptAction javascriptAction)
        {
            if (javascriptAction == null)
            {
                throw new ArgumentNullException("javascriptAction");
            }

            _javascriptAction = javascriptAction;
        }

        public override void Write(Writer writer)
        {
            writer.Write(_id);
            writer.Write(" 0 obj");
            writer.Write((byte)10);

            Atoms.Dictionary dict = new Atoms.Dictionary();
            dict.WrapBound = 1;

            // A PDF names array alternates keys and values, so this array holds one key followed
            // by its referenced value.
            Atoms.Array names = new Atoms.Array();
            names.Add(new Name("(EmbeddedJS)"));
            names.Add(new Reference(_javascriptAction));
            
            // The whole array is stored under the Names key, and it is the only entry in this
            // dictionary.
            dict.Add(new Name("Names"), names);

            dict.Write(writer);
	        writer.Write( (byte)10 );

            writer.Write("endobj");
            writer.Write( (byte)10 );
        }
    }
}
