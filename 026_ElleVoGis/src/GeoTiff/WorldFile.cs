namespace ElleVo.Gis.GeoTiff
{
    using System.Globalization;
    using System.IO;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Represents a World File for location information. The format is intended to
    /// be simple and human readable.
    /// </summary>
    internal class WorldFile : IImageTransformation
    {
        /// <summary>
        /// Creates World File from given file
        /// </summary>
        /// <param name="fileName">Name of the file to be read</param>
        /// <returns>Instance of WorldFile created from given file</returns>
        /// <exception cref="System.IO.FileNotFoundException">
        /// If the given file doesn't exist</exception>
        public static WorldFile CreateFromFile(string fileName)
        {
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException(fileName);
            }

            // The stream is closed by the reader in CreateFromStream, also when parsing throws.
            return CreateFromStream(File.OpenRead(fileName));
        }

        /// <summary>
        /// Creates World File from stream data
        /// </summary>
        /// <param name="stream">Stream from which the data is read</param>
        /// <returns>Instance of WorldFile created from given stream</returns>
        public static WorldFile CreateFromStream(Stream stream)
        {
            using (StreamReader reader = new StreamReader(stream))
            {
                // World file order is A, D, B, E, C, F: x scale, y rotation, x rotation, y scale,
                // then the origin. A missing line makes ReadLine return null and Parse throw.
                double m11 = double.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
                double m21 = double.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
                double m12 = double.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
                double m22 = double.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
                double offsetX = double.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
                double offsetY = double.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);

                // The translation is kept apart in Origin, so the matrix carries only scale and
                // rotation; its offsets stay zero.
                WorldFile file = new WorldFile()
                {
                    AffineTransformationMatrix = new Matrix(m11, m21, m12, m22, 0, 0),
                    Origin = new Point(offsetX, offsetY),
                };

                return file;
            }
        }

        /// <summary>
        /// Gets the origin point of this World File coordinate system
        /// </summary>
        public Point Origin
        {
            get;
            private set;
        }        
        
        /// <summary>
        /// Gets the Affine transformation matrix created from World File data
        /// </summary>
        public Matrix AffineTransformationMatrix
        {
            get;
            private set;
        }
    }
}
