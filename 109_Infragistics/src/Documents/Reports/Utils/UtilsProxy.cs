/*
 * Thin static wrappers that forward to Encoding and Marshal members, so callers reach the code
 * page, ASCII encoding, unmanaged memory and type sizes through these classes.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace Infragistics.Documents.Reports.Utils
{
  class DebugProxy
  {
    internal static void Fail( string message )
    {
    }
  }

  static class EncodingProxy
  {
    internal static int CodePage( Encoding en )
    {
      return en.CodePage;
    }

    internal static Encoding ASCII
    {
      get { return Encoding.ASCII; }
    }

    internal static Encoding GetEncoding( int codePage )
    {
      return Encoding.GetEncoding( codePage );
    }
  } 

  class MarshalProxy
  {
    /// <summary>
    /// AllocHGlobal returns unmanaged memory that the garbage collector does not reclaim, so each
    /// block must be released through FreeHGlobal below.
    /// </summary>
    [SecurityCritical]
    internal static IntPtr AllocHGlobal( int cb )
    {
      return Marshal.AllocHGlobal( cb );
    }

    /// <summary>
    /// Copies length bytes from the unmanaged pointer into destination starting at startIndex, so
    /// destination must hold at least startIndex plus length bytes.
    /// </summary>
    [SecurityCritical]
    internal static void Copy( IntPtr source, byte[] destination, int startIndex, int length )
    {
      Marshal.Copy( source, destination, startIndex, length );
    }

    [SecurityCritical]
    internal static void Copy( byte[] source, int startIndex, IntPtr destination, int length )
    {
      Marshal.Copy( source, startIndex, destination, length );
    }

    [SecurityCritical]
    internal static void FreeHGlobal( IntPtr hglobal )
    {
      Marshal.FreeHGlobal( hglobal );
    }

    internal static int SizeOf( Type t )
    {
      return Marshal.SizeOf( t );
    }
  }
}
