/*
 * Declares an internal class with two private fields: a 16-bit identifier and one byte.
 */
using System;

namespace ElleVo.IO.Trdi.Models
{
    class T02Type
    {
        private ushort ID; 
        private Byte DAC;
    }
}
