/*
 * SingleCameraCalibration holds one camera's intrinsic calibration: a camera matrix, a column of
 * distortion coefficients, an image size and sensor, field-of-view and focal metadata. It is
 * loaded from XML through Create, the XElement constructor and FromXElement, and ToXElement writes
 * the same element names back out. Instances are copied through UpdateFrom, which the copy
 * constructor uses, or through CalProperties with the three-argument constructor and
 * GetProperties. The two matrices can also be exported as numpy text.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml.Linq;
using ElleVo.Common.Units;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;

namespace ElleVo.MathEx.Video
{
    public class SingleCameraCalibration : IEquatable<SingleCameraCalibration>
    {
        /// <summary>
        /// Fallback image height and width, used only when the XML has no Height or Width element.
        /// </summary>
        private static readonly int DefaultHeight = 960;
        private static readonly int DefaultWidth = 1280;

        private static Length DefaultSensorWidth = Length.FromMetres(0.00358);
        private static Length DefaultSensorHeight = Length.FromMetres(0.00202);

        /// <summary>
        /// Reads "&lt;folder&gt;/&lt;name&gt;_calibration.xml" and expects a root element named
        /// SingleCameraCalibration. If that element is absent, FromXElement returns at once and
        /// both matrices stay null.
        /// </summary>
        public static SingleCameraCalibration Create(string folder, string name)
        {
            var doc = XDocument.Load(Path.Combine(folder, name + "_calibration.xml"));
            return new SingleCameraCalibration(doc.Element("SingleCameraCalibration"));
        }

        public SingleCameraCalibration(
            Matrix<double> cameraMat,
            Matrix<double> distortionCoefficients,
            CalProperties properties
        )
        {
            // The matrices are cloned, so later changes to the caller's matrices do not affect
            // this calibration. CalibrationTimeStamp is not set here and keeps its default value.
            CameraMatrix = cameraMat.Clone();
            DistortionCoefficients = distortionCoefficients.Clone();

            ImageSize = properties.Size;

            SensorHeight = properties.SensorHeight;
            SensorWidth = properties.SensorWidth;
            CalibrationError = properties.CalibrationError;
            FovX = properties.FovX;
            FovY = properties.FovY;
            PrinciplePointX = properties.PrinciplePointX;
            PrinciplePointY = properties.PrinciplePointY;
            FocalLength = properties.FocalLength;
            AspectRatio = properties.AspectRatio;
        }

        public SingleCameraCalibration()
        {
            ImageSize = new Size(0, 0);
            // The distortion column has 8 rows, which is enough for every accessor from K1 to K6.
            CameraMatrix = new DenseMatrix(3, 3);
            DistortionCoefficients = new DenseMatrix(8, 1);
        }

        public SingleCameraCalibration(XElement element)
        {
            ImageSize = new Size(0, 0);
            FromXElement(element);
        }

        public CalProperties GetProperties()
        {
            return new()
            {
                SensorWidth = SensorWidth,
                SensorHeight = SensorHeight,
                FovX = FovX,
                FovY = FovY,
                FocalLength = FocalLength,
                PrinciplePointX = PrinciplePointX,
                PrinciplePointY = PrinciplePointY,
                AspectRatio = AspectRatio,
                CalibrationError = CalibrationError,
                Size = new Size(ImageSize.Width, ImageSize.Height)
            };
        }

        public void FromXElement(XElement element)
        {
            // A null element leaves every property unchanged.
            if (element == null)
            {
                return;
            }

            CameraMatrix = MatrixFromXElement(element.Element("CameraMatrix"));
            DistortionCoefficients = MatrixFromXElement(element.Element("DistortionCoefficients"));
            // These two explicit XElement casts throw if the element is missing, so
            // CalibrationError and TimeStamp are required. The size, aspect ratio and principal
            // point entries are optional.
            CalibrationError = (double)element.Element("CalibrationError");
            CalibrationTimeStamp = (DateTime)element.Element("TimeStamp");
            var h = (int?)element.Element("Height") ?? DefaultHeight;
            var w = (int?)element.Element("Width") ?? DefaultWidth;
            // Size takes width first, so the Width and Height elements are swapped back into that
            // order here.
            ImageSize = new(w, h);
            SensorHeight = new(element.Element("SensorHeight"), DefaultSensorHeight);
            SensorWidth = new(element.Element("SensorWidth"), DefaultSensorWidth);
            FovX = new(element.Element("FovX"), 0);
            FovY = new(element.Element("FovY"), 0);
            // A missing AspectRatio or principal point keeps the value already held: 0 on a new
            // instance, or the earlier value when FromXElement is called again on a loaded one.
            AspectRatio = (double?)element.Element("AspectRatio") ?? AspectRatio;
            FocalLength = new(element.Element("FocalLength"), Length.Empty);

            PrinciplePointX = (double?)element.Element("PrinciplePointX") ?? PrinciplePointX;
            PrinciplePointY = (double?)element.Element("PrinciplePointY") ?? PrinciplePointY;
        }

        public SingleCameraCalibration(SingleCameraCalibration other)
            : this()
        {
            UpdateFrom(other);
        }

        public void UpdateFrom(SingleCameraCalibration other)
        {
            // The camera matrix is copied into the existing instance, so it must already have the
            // same shape as the source, normally 3x3.
            other.CameraMatrix.CopyTo(CameraMatrix);
            // Only the row count is compared. When the source has a different number of
            // coefficients, for example 5 instead of 8, a new matrix of the source's shape is made
            // before copying.
            if (other.DistortionCoefficients.RowCount == DistortionCoefficients.RowCount)
            {
                other.DistortionCoefficients.CopyTo(DistortionCoefficients);
            }
            else
            {
                DistortionCoefficients = new DenseMatrix(
                    other.DistortionCoefficients.RowCount,
                    other.DistortionCoefficients.ColumnCount
                );
                other.DistortionCoefficients.CopyTo(DistortionCoefficients);
            }
            CalibrationError = other.CalibrationError;
            CalibrationTimeStamp = other.CalibrationTimeStamp;
            ImageSize = other.ImageSize;
            SensorHeight = other.SensorHeight;
            SensorWidth = other.SensorWidth;
            FocalLength = other.FocalLength;
            FovX = other.FovX;
            FovY = other.FovY;
            AspectRatio = other.AspectRatio;
            PrinciplePointX = other.PrinciplePointX;
            PrinciplePointY = other.PrinciplePointY;
        }

        /// <summary>
        /// The element names match what FromXElement reads, so writing and then reading gives the
        /// same values.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            var element = new XElement(name);
            element.Add(ToXElement(CameraMatrix, "CameraMatrix"));
            element.Add(ToXElement(DistortionCoefficients, "DistortionCoefficients"));
            element.Add(new XElement("CalibrationError", CalibrationError));
            element.Add(new XElement("TimeStamp", CalibrationTimeStamp));

            element.Add(new XElement("Width", ImageSize.Width));
            element.Add(new XElement("Height", ImageSize.Height));

            element.Add(SensorWidth.ToXElement("SensorWidth"));
            element.Add(SensorHeight.ToXElement("SensorHeight"));
            element.Add(FovX.ToXElement("FovX"));
            element.Add(FovY.ToXElement("FovY"));
            element.Add(new XElement("AspectRatio", AspectRatio));
            element.Add(FocalLength.ToXElement("FocalLength"));

            element.Add(new XElement("PrinciplePointX", PrinciplePointX));
            element.Add(new XElement("PrinciplePointY", PrinciplePointY));

            return element;
        }

        /// <summary>
        /// Matrix dimensions are stored as Rows and Columns attributes, and each row becomes a Row
        /// element holding one Cell per column, in order.
        /// </summary>
        public static XElement ToXElement(Matrix<double> matrix, XName name)
        {
            var element = new XElement(name);
            element.Add(new XAttribute("Rows", matrix.RowCount));
            element.Add(new XAttribute("Columns", matrix.ColumnCount));

            for (int i = 0; i < matrix.RowCount; i++)
            {
                var rowElement = new XElement("Row");
                for (int j = 0; j < matrix.ColumnCount; j++)
                {
                    rowElement.Add(new XElement("Cell", matrix[i, j]));
                }

                element.Add(rowElement);
            }

            return element;
        }

        public static Matrix<double> MatrixFromXElement(XElement element)
        {
            var rows = (int)element.Attribute("Rows");
            var columns = (int)element.Attribute("Columns");
            // The matrix starts zero-filled, so any cells missing from a row stay 0. Cells are
            // placed by their order in the document, not by any index.
            var ret = DenseMatrix.Create(rows, columns, 0);

            int i = 0;
            foreach (var row in element.Elements("Row"))
            {
                int j = 0;
                foreach (var cell in row.Elements("Cell"))
                {
                    ret[i, j] = (double)cell;
                    j++;
                }

                i++;
            }

            return ret;
        }

        public string ToNumpy()
        {
            StringBuilder sb = new();
            // The output has two lines: "C = ..." for the camera matrix and "D = ..." for the
            // distortion coefficients.
            sb.AppendLine("C = " + ToNumpyString(CameraMatrix));
            sb.AppendLine("D = " + ToNumpyString(DistortionCoefficients));
            return sb.ToString();
        }

        /// <summary>
        /// Builds the text as a series of string concatenations. For [[1,2],[3,4]], each row adds
        /// "[1,2," and the trailing comma is trimmed before "]," is appended; a final trim and "])"
        /// give np.matrix([[1,2],[3,4]]). A matrix with no rows gives np.matrix([]).
        /// </summary>
        public static string ToNumpyString(Matrix<double> matrix)
        {
            var s = "np.matrix([";
            for (int i = 0; i < matrix.RowCount; i++)
            {
                s += "[";
                for (int j = 0; j < matrix.ColumnCount; j++)
                {
                    // The invariant culture keeps "." as the decimal separator, so the output is
                    // valid Python whatever the machine's locale.
                    s += matrix[i, j].ToString(CultureInfo.InvariantCulture);
                    s += ",";
                }

                s = s.TrimEnd(',');
                s += "],";
            }

            s = s.TrimEnd(',');
            s += "])";
            return s;
        }

        public double CalibrationError { get; set; }

        public DateTime CalibrationTimeStamp { get; set; }

        public Matrix<double> CameraMatrix { get; private set; }

        public Matrix<double> DistortionCoefficients { get; private set; }

        /// <summary>
        /// These read fixed positions of the camera matrix: the focal terms on the diagonal and the
        /// principal point in the third column.
        /// </summary>
        public double Fx => CameraMatrix[0, 0];
        public double Fy => CameraMatrix[1, 1];

        public double Cx => CameraMatrix[0, 2];
        public double Cy => CameraMatrix[1, 2];

        /// <summary>
        /// The coefficients are read from a single column in the order K1, K2, P1, P2, then K3 to
        /// K6.
        /// </summary>
        public double K1 => DistortionCoefficients[0, 0];
        public double K2 => DistortionCoefficients[1, 0];
        public double P1 => DistortionCoefficients[2, 0];
        public double P2 => DistortionCoefficients[3, 0];
        /// <summary>
        /// The higher-order terms return 0 when the column is too short. For example, a 5-row
        /// column has K3 but gives K4, K5 and K6 as 0.
        /// </summary>
        public double K3 => DistortionCoefficients.RowCount > 4 ? DistortionCoefficients[4, 0] : 0;
        public double K4 => DistortionCoefficients.RowCount > 5 ? DistortionCoefficients[5, 0] : 0;
        public double K5 => DistortionCoefficients.RowCount > 6 ? DistortionCoefficients[6, 0] : 0;
        public double K6 => DistortionCoefficients.RowCount > 7 ? DistortionCoefficients[7, 0] : 0;

        public Size ImageSize { get; set; }

        public Length SensorWidth { get; private set; }

        public Length SensorHeight { get; private set; }

        public Angle FovX { get; private set; }

        public Angle FovY { get; private set; }

        public Length FocalLength { get; private set; }
        public double PrinciplePointX { get; private set; }
        public double PrinciplePointY { get; private set; }
        public double AspectRatio { get; set; }

        public double RadiansPerPixelHorizontal()
        {
            // Example: a FovX of 1 radian across 1280 pixels gives about 0.00078 radians per
            // pixel. With the default constructor's width of 0, this double division gives
            // infinity or NaN instead of throwing.
            return FovX.Radians / ImageSize.Width;
        }

        public override string ToString()
        {
            return CameraMatrix?.ToString() + DistortionCoefficients.ToString(null, null);
        }

        public bool Equals(SingleCameraCalibration other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The two matrices are compared by value, element by element, and all other fields are
            // compared exactly.
            return CalibrationError.Equals(other.CalibrationError) &&
                   CalibrationTimeStamp.Equals(other.CalibrationTimeStamp) &&
                   CameraMatrix.Equals(other.CameraMatrix) &&
                   SensorHeight.Equals(other.SensorHeight) &&
                   SensorWidth.Equals(other.SensorWidth) && FovX == other.FovX && FovY == other.FovY &&
                   FocalLength == other.FocalLength && PrinciplePointX == other.PrinciplePointX &&
                   PrinciplePointY == other.PrinciplePointY &&
                   DistortionCoefficients.Equals(other.DistortionCoefficients);
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((SingleCameraCalibration)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = CalibrationError.GetHashCode();
                hashCode = (hashCode * 397) ^ CalibrationTimeStamp.GetHashCode();
                hashCode = (hashCode * 397) ^ (CameraMatrix != null ? CameraMatrix.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^
                           (DistortionCoefficients != null ? DistortionCoefficients.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (ImageSize != null ? ImageSize.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ SensorWidth.GetHashCode();
                hashCode = (hashCode * 397) ^ SensorHeight.GetHashCode();
                hashCode = (hashCode * 397) ^ FovX.GetHashCode();
                hashCode = (hashCode * 397) ^ FovY.GetHashCode();
                hashCode = (hashCode * 397) ^ FocalLength.GetHashCode();
                hashCode = (hashCode * 397) ^ PrinciplePointX.GetHashCode();
                hashCode = (hashCode * 397) ^ PrinciplePointY.GetHashCode();
                hashCode = (hashCode * 397) ^ AspectRatio.GetHashCode();
                return hashCode;
            }
        }

        public static bool operator ==(SingleCameraCalibration left, SingleCameraCalibration right)
        {
            // This calls the static object.Equals, which returns true when both sides are null and
            // false when only one is null, and otherwise calls the virtual Equals above.
            return Equals(left, right);
        }

        public static bool operator !=(SingleCameraCalibration left, SingleCameraCalibration right)
        {
            return !Equals(left, right);
        }
    }
}
