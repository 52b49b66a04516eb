/*
 * Two integer coordinates laid out in declaration order, X then Y, matching the native structure's
 * field layout.
 */
using System;
using System.Runtime.InteropServices;

namespace ElleVo.Framework.Services
{
    /// <summary>
    /// The Win32 POINT structure.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int X;
        public int Y;

        public POINT(int x, int y)
        {
            X = x;
            Y = y;
        }
    }
}
