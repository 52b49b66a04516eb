/*
 * Son2 is a DataSentence whose constructor decodes the given byte range as UTF-8 text.
 */
using System;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Lodestar.Models
{
    public class Son2 : DataSentence
    {
        public Son2(TimeSpan sysTime, byte[] buffer, int offset, int count) 
        {
            var bufferAsString = System.Text.Encoding.UTF8.GetString(buffer, offset, count);
            
        }

    }
}
