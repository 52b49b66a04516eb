/*
 * Abstract base that PDF action objects derive from; it adds nothing to the inherited object
 * writer.
 */
using System;
using Infragistics.Documents.Reports.PDF.Atoms;

namespace Infragistics.Documents.Reports.PDF
{
    abstract class Action : Object
    {
        protected Action()
        {
        }
    }
}
