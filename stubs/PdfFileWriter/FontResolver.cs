// Stand-in for PdfFileWriter: PDFsharp 6 finds no fonts by itself on Linux, so this minimal
// resolver maps every requested family to a sans-serif font file shipped by the operating system
// (DejaVu Sans from Debian's fonts-dejavu-core, or Arial under Windows), in the style asked for.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Fonts;

namespace PdfFileWriter;

internal sealed class FontResolver : IFontResolver
{
	private const string Regular = "Sans";
	private const string Bold = "Sans-Bold";
	private const string Italic = "Sans-Italic";
	private const string BoldItalic = "Sans-BoldItalic";

	private static readonly object SyncRoot = new();

	private static readonly string WindowsFonts = Path.Combine(
		Environment.GetEnvironmentVariable("WINDIR") ?? @"C:\Windows", "Fonts");

	/// <summary>Candidate files for each face, the first one that exists wins.</summary>
	private static readonly Dictionary<string, string[]> FaceFiles = new()
	{
		[Regular] = new[]
		{
			"/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf",
			Path.Combine(WindowsFonts, "arial.ttf"),
		},
		[Bold] = new[]
		{
			"/usr/share/fonts/truetype/dejavu/DejaVuSans-Bold.ttf",
			Path.Combine(WindowsFonts, "arialbd.ttf"),
		},
		[Italic] = new[]
		{
			"/usr/share/fonts/truetype/dejavu/DejaVuSans-Oblique.ttf",
			Path.Combine(WindowsFonts, "ariali.ttf"),
		},
		[BoldItalic] = new[]
		{
			"/usr/share/fonts/truetype/dejavu/DejaVuSans-BoldOblique.ttf",
			Path.Combine(WindowsFonts, "arialbi.ttf"),
		},
	};

	private readonly Dictionary<string, byte[]> fontData = new();

	/// <summary>
	/// Installs the resolver once per process, unless the application has set its own.
	/// </summary>
	internal static void Register()
	{
		lock (SyncRoot)
		{
			if (GlobalFontSettings.FontResolver == null)
			{
				GlobalFontSettings.FontResolver = new FontResolver();
			}
		}
	}

	public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
	{
		string face = (isBold, isItalic) switch
		{
			(true, true) => BoldItalic,
			(true, false) => Bold,
			(false, true) => Italic,
			_ => Regular,
		};

		// A missing bold or italic file falls back to the regular face, which PDFsharp then
		// emboldens or slants itself.
		if (FindFile(face) == null)
		{
			return FindFile(Regular) == null ? null : new FontResolverInfo(Regular, isBold, isItalic);
		}

		return new FontResolverInfo(face);
	}

	public byte[] GetFont(string faceName)
	{
		lock (SyncRoot)
		{
			if (!fontData.TryGetValue(faceName, out byte[] data))
			{
				string file = FindFile(faceName)
				              ?? throw new FileNotFoundException($"No font file for '{faceName}'. On Debian install the package fonts-dejavu-core.");

				data = File.ReadAllBytes(file);
				fontData.Add(faceName, data);
			}

			return data;
		}
	}

	private static string FindFile(string face)
	{
		return FaceFiles.TryGetValue(face, out string[] files) ? files.FirstOrDefault(File.Exists) : null;
	}
}
