using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Fonts;

namespace Infragistics.Documents.Reports.PDF
{
	/// <summary>
	/// Finds font files for PDFsharp: the data a report embeds for a family and style, otherwise a system font of
	/// the same kind (DejaVu Sans, Serif or Sans Mono on Linux, Arial, Times New Roman or Courier New on Windows).
	/// </summary>
	internal sealed class FontResolver : IFontResolver
	{
		private const string EmbeddedPrefix = "embedded:";

		private static readonly object SyncRoot = new object();

		private static readonly string WindowsFonts = Path.Combine(
			Environment.GetEnvironmentVariable("WINDIR") ?? @"C:\Windows", "Fonts");

		private const string Dejavu = "/usr/share/fonts/truetype/dejavu/";

		/// <summary>
		/// Candidate files for each kind of face, regular, bold, italic, bold italic; the first one that exists wins.
		/// </summary>
		private static readonly Dictionary<string, string[][]> Faces = new Dictionary<string, string[][]>
		{
			["Sans"] = new[]
			{
				new[] { Dejavu + "DejaVuSans.ttf", Path.Combine(WindowsFonts, "arial.ttf") },
				new[] { Dejavu + "DejaVuSans-Bold.ttf", Path.Combine(WindowsFonts, "arialbd.ttf") },
				new[] { Dejavu + "DejaVuSans-Oblique.ttf", Path.Combine(WindowsFonts, "ariali.ttf") },
				new[] { Dejavu + "DejaVuSans-BoldOblique.ttf", Path.Combine(WindowsFonts, "arialbi.ttf") },
			},
			["Serif"] = new[]
			{
				new[] { Dejavu + "DejaVuSerif.ttf", Path.Combine(WindowsFonts, "times.ttf") },
				new[] { Dejavu + "DejaVuSerif-Bold.ttf", Path.Combine(WindowsFonts, "timesbd.ttf") },
				new[] { Dejavu + "DejaVuSerif-Italic.ttf", Path.Combine(WindowsFonts, "timesi.ttf") },
				new[] { Dejavu + "DejaVuSerif-BoldItalic.ttf", Path.Combine(WindowsFonts, "timesbi.ttf") },
			},
			["Mono"] = new[]
			{
				new[] { Dejavu + "DejaVuSansMono.ttf", Path.Combine(WindowsFonts, "cour.ttf") },
				new[] { Dejavu + "DejaVuSansMono-Bold.ttf", Path.Combine(WindowsFonts, "courbd.ttf") },
				new[] { Dejavu + "DejaVuSansMono-Oblique.ttf", Path.Combine(WindowsFonts, "couri.ttf") },
				new[] { Dejavu + "DejaVuSansMono-BoldOblique.ttf", Path.Combine(WindowsFonts, "courbi.ttf") },
			},
		};

		private static readonly Dictionary<string, byte[]> Embedded = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

		private static readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();

		/// <summary>
		/// Installs the resolver once per process, unless the application has set its own.
		/// </summary>
		internal static void Install()
		{
			lock (SyncRoot)
			{
				if (GlobalFontSettings.FontResolver == null)
				{
					GlobalFontSettings.FontResolver = new FontResolver();
				}
			}
		}

		/// <summary>
		/// Remembers font data a report supplies for a family in a style; the latest data wins.
		/// </summary>
		internal static void Register(string family, Graphics.FontStyle style, byte[] data)
		{
			lock (SyncRoot)
			{
				Embedded[EmbeddedKey(family, (style & Graphics.FontStyle.Bold) != 0, (style & Graphics.FontStyle.Italic) != 0)] = data;
			}
		}

		/// <summary>
		/// The system font file for the family and style.
		/// </summary>
		internal static byte[] GetFontFile(string family, bool bold, bool italic)
		{
			return ReadFace(SystemFace(family, bold, italic));
		}

		public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
		{
			string key = EmbeddedKey(familyName, isBold, isItalic);
			lock (SyncRoot)
			{
				if (Embedded.ContainsKey(key))
				{
					return new FontResolverInfo(key);
				}
			}

			string face = SystemFace(familyName, isBold, isItalic);
			if (FindFile(face) != null)
			{
				return new FontResolverInfo(face);
			}

			// No bold or italic file: the regular face, which PDFsharp emboldens or slants itself.
			string regular = SystemFace(familyName, false, false);
			return FindFile(regular) == null ? null : new FontResolverInfo(regular, isBold, isItalic);
		}

		public byte[] GetFont(string faceName)
		{
			lock (SyncRoot)
			{
				byte[] data;
				if (Embedded.TryGetValue(faceName, out data))
				{
					return data;
				}
			}

			return ReadFace(faceName);
		}

		private static string EmbeddedKey(string family, bool bold, bool italic)
		{
			return EmbeddedPrefix + family + (bold ? "|Bold" : string.Empty) + (italic ? "|Italic" : string.Empty);
		}

		/// <summary>
		/// "Kind/index": the kind of face the family looks like and its style's index in <see cref="Faces"/>.
		/// </summary>
		private static string SystemFace(string family, bool bold, bool italic)
		{
			string name = (family ?? string.Empty).ToLowerInvariant();
			string kind = name.Contains("mono") || name.Contains("courier") || name.Contains("consolas")
				? "Mono"
				: (name.Contains("serif") && !name.Contains("sans")) || name.Contains("times") || name.Contains("georgia") || name.Contains("cambria")
					? "Serif"
					: "Sans";
			return kind + "/" + ((bold ? 1 : 0) + (italic ? 2 : 0));
		}

		private static string FindFile(string face)
		{
			string[] parts = face.Split('/');
			string[][] files;
			int index;
			if (parts.Length != 2 || !Faces.TryGetValue(parts[0], out files) || !int.TryParse(parts[1], out index))
			{
				return null;
			}

			return files[index].FirstOrDefault(File.Exists);
		}

		private static byte[] ReadFace(string face)
		{
			lock (SyncRoot)
			{
				byte[] data;
				if (!Files.TryGetValue(face, out data))
				{
					string file = FindFile(face) ?? FindFile(face.Split('/')[0] + "/0");
					if (file == null)
					{
						throw new FileNotFoundException("No font file for '" + face + "'. On Debian install the package fonts-dejavu-core.");
					}

					data = File.ReadAllBytes(file);
					Files.Add(face, data);
				}

				return data;
			}
		}
	}
}
