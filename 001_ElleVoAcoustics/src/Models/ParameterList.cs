/*
 * Turns one raw text response into an ordered list of comma-separated fields. Any bracketed text
 * is attached either to the field before it or to the list as a whole. Decode alone fills the raw
 * data, the list-level diagnostic and its parsed Diagnostics6G. After splitting, the first field
 * supplies the address and the second the response status.
 */
namespace ElleVo.Acoustics.Models
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using ElleVo.Common.Extensions;

    /// <summary>
    /// Parameter List.
    /// </summary>
    public class ParameterList : List<Parameter>
    {
        /// <summary>
        /// Gets or sets the address.
        /// </summary>
        /// <value>The address.</value>
        public string Address { get; set; }

        /// <summary>
        /// Gets or sets the response status.
        /// </summary>
        /// <value>The response status.</value>
        public ResponseStatus Status { get; set; }

        /// <summary>
        /// The raw data.
        /// </summary>
        public string data;

        /// <summary>
        /// Gets the raw data.
        /// </summary>
        /// <value>The data.</value>
        public string Data
        {
            get
            {
                return this.data;
            }
        }

        /// <summary>
        /// Raw bracketed text of the list-level diagnostic; if several brackets qualify, the last
        /// one wins.
        /// </summary>
        private string diagnostic;

        private Diagnostics6G messageDiagnosticData;

        /// <summary>
        /// Gets the message diagnostic data.
        /// </summary>
        /// <value>
        /// The message diagnostic data.
        /// </value>
        public Diagnostics6G MessageDiagnosticData
        {
            get
            {
                return this.messageDiagnosticData;
            }
        }

        /// <summary>
        /// Decodes the specified response.
        /// </summary>
        /// <param name="response">The response.</param>
        /// <param name="timestamp">The timestamp of the incoming data.</param>
        /// <returns>A Parameter list.</returns>
        public static ParameterList Decode(string response, DateTime timestamp)
        {
            // Zero-width split points fall just before each '[' and just after each ']', so
            // brackets stay in their segment: "A:1,B[x]C" becomes "A:1,B", "[x]" and "C".
            var pattern = @"(?=\[)|(?<=\])";
            var splits = Regex.Split(response.RemoveNewLine(), pattern);

            // True when the last field added contained ';', which decides where the next bracket
            // goes.
            var prevEndsComment = false;
            var parameterList = new ParameterList() { data = response };
            foreach (var item in splits)
            {
                // A bracket seen before any field falls to the else branch and is split on commas
                // like ordinary text.
                if (item.StartsWith("[") && parameterList.Any())
                {
                    if (prevEndsComment)
                    {
                        // The bracket follows a field containing ';', so it becomes that field's
                        // own Diagnostic.
                        parameterList.Last().Diagnostic = item;
                    }
                    else
                    {
                        parameterList.diagnostic = item;
                        parameterList.messageDiagnosticData = new Diagnostics6G(timestamp, item);
                    }

                    // The flag is reset so that a second bracket straight after goes to the list,
                    // not to the same field.
                    prevEndsComment = false;
                }
                else
                {
                    // Empty pieces are skipped; for example, "A,,B," adds only A and B.
                    var p = item.Split(new[] { ',' }).Where(s => s.Length > 0);
                    foreach (var field in p)
                    {
                        parameterList.Add(new Parameter(field));
                        if (field.Contains(";"))
                        {
                            prevEndsComment = true;
                        }
                        else
                        {
                            prevEndsComment = false;
                        }
                    }
                }
            }

            if (parameterList.Count > 0)
            {
                // The address is the text after the last ':' of the first field, so "X:Y:42" gives
                // "42". A value beginning "FL" aborts the whole decode with NotSupportedException.
                var lastField = parameterList.First().Field.Split(new[] { ':' }).Last();
                if (lastField.StartsWith("FL"))
                {
                    throw new NotSupportedException("The Transceiver Functionality Level does not support the given command. Please contact Sonarydne Support for help.");
                }
                
                parameterList.Address = lastField;

                // With a single field, Status keeps its default. Otherwise the second field maps
                // NO_REPLY, NO_DATA and FAILED to their statuses, and anything else counts as
                // Good.
                if (parameterList.Count > 1)
                {
                    if (parameterList[1].Field == "NO_REPLY")
                    {
                        parameterList.Status = ResponseStatus.NoReply;
                    }
                    else if (parameterList[1].Field == "NO_DATA")
                    {
                        parameterList.Status = ResponseStatus.NoData;
                    }
                    else if (parameterList[1].Field == "FAILED")
                    {
                        parameterList.Status = ResponseStatus.Bad;
                    }
                    else
                    {
                        parameterList.Status = ResponseStatus.Good;
                    }
                }
            }

            return parameterList;
        }
    }
}
