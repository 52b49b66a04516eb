/*
 * Saves and restores a window's Win32 placement, meaning its show state and normal position, as an
 * XML string. It does this by serializing the WINDOWPLACEMENT structure used by user32's
 * GetWindowPlacement and SetWindowPlacement. A small RECT struct is declared alongside.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace ElleVo.Framework.Services
{
[Serializable]
public struct RECT
{
  public int Left, Top, Right, Bottom;

  public RECT (int left, int top, int right, int bottom)
  {
    Left = left;
    Top = top;
    Right = right;
    Bottom = bottom;
  }
}

public static class WindowPlacement
{
  private static Encoding encoding = new UTF8Encoding();
  private static XmlSerializer serializer = new XmlSerializer(typeof(WINDOWPLACEMENT));

  const int SW_SHOWNORMAL = 1;
  const int SW_SHOWMINIMIZED = 2;

  [DllImport("user32.dll")]
  private static extern bool SetWindowPlacement(IntPtr hWnd, [In] ref WINDOWPLACEMENT lpwndpl);
  [DllImport("user32.dll")]
  private static extern bool GetWindowPlacement(IntPtr hWnd, out WINDOWPLACEMENT lpwndpl);
  public static void SetPlacement(IntPtr windowHandle, string placementXml)
  {
    // Null or empty XML means nothing was saved, so the window keeps its current placement.
    if (string.IsNullOrEmpty(placementXml))
    {
      return;
    }

    // Malformed XML or any other failure is swallowed, leaving the window as it was.
    try
    {
      WINDOWPLACEMENT placement;
      byte[] xmlBytes = encoding.GetBytes(placementXml);

      using (MemoryStream memoryStream = new MemoryStream(xmlBytes))
      {
        placement = (WINDOWPLACEMENT)serializer.Deserialize(memoryStream);
      }

      // Win32 expects length to hold the structure's size, so it is set after deserializing, and
      // flags are cleared.
      placement.length = Marshal.SizeOf(typeof(WINDOWPLACEMENT));
      placement.flags = 0;
      // A saved minimized state (2) is restored as normal (1), so the window never reopens
      // minimized; any other show command passes through unchanged.
      placement.showCmd = (placement.showCmd == SW_SHOWMINIMIZED ? SW_SHOWNORMAL : placement.showCmd);

      SetWindowPlacement(windowHandle, ref placement);
    }
    catch (InvalidOperationException)
    {
    }
    catch
    {
    }
  }

  public static string GetPlacement(IntPtr windowHandle)
  {
    WINDOWPLACEMENT placement = new WINDOWPLACEMENT();

    GetWindowPlacement(windowHandle, out placement);

    using (MemoryStream memoryStream = new MemoryStream())
    {
      using (XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8))
      {
        serializer.Serialize(xmlTextWriter, placement);
        byte[] xmlBytes = memoryStream.ToArray();
        return encoding.GetString(xmlBytes);
      }
    }
  }
}
}
