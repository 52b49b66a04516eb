/*
 * Collects the reply to one text command line by line, keeping WARNING and INFO lines aside as
 * notes, and sets the shared wait handle when a line ending in "ok\r\n" closes the reply.
 */
using System.Text;
using System.Threading;
using ElleVo.Common.Extensions;

namespace ElleVo.IO.Lodestar
{
    internal class CommandRequest
    {
        private readonly StringBuilder responseBuilder;
        private readonly AutoResetEvent waitHandle;
        /// <summary>
        /// Stays null until the first note arrives, so Notes is null when no WARNING or INFO line
        /// came.
        /// </summary>
        private StringBuilder notes;

        public CommandRequest(string request, AutoResetEvent waitHandle)
        {
            Request = request;
            this.waitHandle = waitHandle;
            responseBuilder = new StringBuilder();
        }

        public string Request { get; }

        public string Response => responseBuilder.ToString();

        public bool IsOk { get; private set; }
        
        public string Notes => notes?.ToString();

        private void AddNote(string message)
        {
            if ( null == notes )
            {
                notes = new StringBuilder(message);
                return;
            }
            
            notes.Append(message);
        }
        
        public void AddResponse(string message)
        {
            if ( message.EndsWith("ok\r\n") )
            {
                    // A closing line such as "not ok\r\n" still ends the reply but marks it
                    // failed; the closing line itself is never added to Response.
                    IsOk = !message.StartsWith("not");
                    waitHandle.Set();
            }
            else
            {
                responseBuilder.Append(message);
                if ( message.StartsWith(value: "WARNING") || message.StartsWith("INFO") )
                {
                    AddNote(message);
                }
            }
        }
    }
}
