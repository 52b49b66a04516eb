/*
 * Resolves a key-directory entry to its value by the entry's tag location. Location zero means the
 * value is the offset field itself. The other three tags are read from the TIFF and indexed by
 * ValueOffset and Count. A count of one returns a single boxed value, larger counts return an
 * array, ASCII entries return a string, and any other location throws ArgumentException.
 */
using BitMiracle.LibTiff.Classic;
using System;
using System.Linq;

namespace ElleVo.Gis.GeoTiff
{
    internal static class TiffExtensions
    {
        #region Private Constants

        private const ushort GeoShortParamsTag = 0;
        private const ushort GeoKeyDirectoryTag = 34735;
        private const ushort GeoDoubleParamsTag = 34736;
        private const ushort GeoAsciiParamsTag = 34737;

        #endregion Private Constants

        #region Methods

        public static object ReadKeyValue(this Tiff tiff, KeyEntry entry)
        {
            switch (entry.TIFFTagLocation)
            {
                case GeoShortParamsTag:
                    return entry.ValueOffset;

                case GeoKeyDirectoryTag:
                    var GeoKeyDirTag = tiff.GetField((TiffTag)GeoKeyDirectoryTag);
                    var values = GeoKeyDirTag[1].ToUShortArray();
                    // Example: Count 1 with ValueOffset 5 returns values[5] boxed as a ushort,
                    // while Count 3 returns a new ushort array holding values[5] to values[7].
                    if (entry.Count == 1)
                    {
                        return values[entry.ValueOffset];
                    }

                    return values.Skip(entry.ValueOffset).Take(entry.Count).ToArray();

                case GeoDoubleParamsTag:
                    return ReadGeoDoubleParamsTag(tiff, entry);

                case GeoAsciiParamsTag:
                    return ReadGeoAsciiParamsTag(tiff, entry);

                default:
                    throw new ArgumentException();
            }
        }

        private static object ReadGeoDoubleParamsTag(this Tiff tiff, KeyEntry entry)
        {
            var doubleParamsField = tiff.GetField((TiffTag)GeoDoubleParamsTag);
            var values = doubleParamsField[1].ToDoubleArray();
            if (entry.Count == 1)
            {
                return values[entry.ValueOffset];
            }

            return values.Skip(entry.ValueOffset).Take(entry.Count).ToArray();
        }

        private static string ReadGeoAsciiParamsTag(this Tiff tiff, KeyEntry entry)
        {
            var asciiParamsField = tiff.GetField((TiffTag)GeoAsciiParamsTag);
            // Example: with the params "WGS 84|NAD27|", ValueOffset 7 and Count 6, Substring gives
            // "NAD27|", and Trim removes the pipe to leave "NAD27".
            return asciiParamsField[1].ToString().Substring(entry.ValueOffset, entry.Count).Trim('|');
        }

        #endregion Methods
    }
}
