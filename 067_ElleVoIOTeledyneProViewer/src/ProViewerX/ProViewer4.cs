/*
 * Decodes framed telegrams made of a big-endian header, an ASCII JSON description and a binary
 * image area, and publishes the images as scan profiles and LAS point clouds.
 * HandleStreamingTelegram reads the header, deserializes the JSON into RootObject and sends each
 * ping entry, by its data_type, to ProcessXY or ProcessRTheta. These wrap the image bytes in
 * XYData or RThetaData, whose converters read 16-bit little-endian intensities and turn cells into
 * points. A single LasHeader is shared by every converter and rewritten on each call. Filter
 * limits come from Config, which UpdateConfig replaces.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using ElleVo.BigTextView.Models;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Las.Core;
using ElleVo.Common.Las.Format12;
using ElleVo.Common.Las.Format13;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.IO.TeledyneProViewer.Core;
using ElleVo.IODevice.IO;
using ElleVo.NavViewCore.Observations;
using Newtonsoft.Json;

namespace ElleVo.IO.TeledyneProViewer.ProViewerX
{
    /// <summary>
    /// Decoding specialization behind ProViewer: it owns the data source tree, the LAS header and
    /// the filter settings.
    /// </summary>
    internal class ProViewer4 : IProViewerSpecialization
    {
        private readonly ProViewer proViewer;

        private readonly DataSource<ScanDataObservation> rThetaScanDataDataSource;
        private readonly DataSource<LasTelegramObservation> rThetaProfileLasTelegramDataSource;
        private readonly DataSource<LasTelegramObservation> rThetaLasTelegramDataSource;
        private readonly DataSource<LasTelegramObservation> xyLasTelegramDataSource;
        /// <summary>
        /// Shared by every LAS conversion: each call overwrites its bounds and point counts before
        /// serializing it, so it holds the values of the last telegram produced.
        /// </summary>
        private readonly LasHeader lasHeader;

        private const LasVersion lasOutputVersion = LasVersion.Las13;

        /// <summary>
        /// Bytes before the JSON: a 4-byte field, the 2-byte message type at offset 4 and the
        /// 4-byte payload length at offset 6, all big-endian.
        /// </summary>
        private const int HeaderLength = 14;

        /// <summary>
        /// Message type of telegrams that carry JSON ping data; the transport checks the same two
        /// bytes, 0x12 then 0x00, when looking for a frame start.
        /// </summary>
        private const ushort PingMsgType = 0x1200;

        /// <summary>
        /// Values of data_type in the ping JSON; only xy, rtheta and pan-tilt are dispatched in
        /// HandleStreamingTelegram.
        /// </summary>
        private const string DataTypeXY = "xy";
        private const string DataTypeRTheta = "rtheta";
        private const string DataTypeProfile = "profile";
        private const string DataTypeTracker = "tracker";
        private const string DataTypeNavigation = "navigation";
        private const string DataTypePanTilt = "pan-tilt";
        

        public ProViewer4(ProViewer proViewer)
        {
            if (proViewer == null)
            {
                throw new ArgumentNullException();
            }

            this.proViewer = proViewer;

            Config = new ProViewer4Config();

            // The tree built below has two branches: R-Theta with three streams and XY with one,
            // each typed by the observation it publishes.
            DataSource = DataSourceFactory.Create(UniqueName.CreateForNamespace(proViewer.Id, "ProViewer 4"));

            DataSource rThetaDataSource = DataSource.AddChild("R-Theta", "R-Theta");

            rThetaScanDataDataSource = rThetaDataSource.AddChild<ScanDataObservation>("MaxIntensityProfile", "Max intensity profile");
            rThetaProfileLasTelegramDataSource = rThetaDataSource.AddChild<LasTelegramObservation>("LASTelegramProfile", "LAS profile");
            rThetaLasTelegramDataSource = rThetaDataSource.AddChild<LasTelegramObservation>("LASTelegramPointCloud", "LAS point cloud");

            DataSource xyDataSource = DataSource.AddChild("XY", "XY");

            xyLasTelegramDataSource = xyDataSource.AddChild<LasTelegramObservation>("LASIntensityThresholdTelegram", "LAS point cloud");

            // System identifier and generating software both carry the entry assembly's name and
            // version.
            var assemblyName = Assembly.GetEntryAssembly().GetName();
            var systemAndGeneratingSoftware = $"{assemblyName.Name} {assemblyName.Version}";

            // Records use the intensity-plus-GPS-time format at 28 bytes each, and point data
            // starts right after the minimum LAS 1.3 header. A scale of 0.000001 stores
            // coordinates in metres to micrometre steps. The creation day and year are fixed when
            // the object is built.
            lasHeader = new LasHeader(lasOutputVersion)
            {
                GlobalEncoding = GlobalEncoding.AdjustedStandardGpsTime,
                SystemIdentifier = systemAndGeneratingSoftware,
                GeneratingSoftware = systemAndGeneratingSoftware,
                FileCreationDayOfYear = (ushort)TimeController.UtcNow.DayOfYear,
                FileCreationYear = (ushort)TimeController.UtcNow.Year,
                PointDataRecordFormat = (byte)PointDataRecordFormat.IntensityAndGpsTime,
                PointDataRecordLength = 28,
                OffsetToPointData = (uint)LasHeader.MinHeaderSize[lasOutputVersion],
                XScaleFactor = 0.000001,
                YScaleFactor = 0.000001,
                ZScaleFactor = 0.000001
            };
        }

        #region IProViewerSpecialization members

        public XElement ToXElement(XName name)
        {
            var element = new XElement(name,
                Config.ToXElement("Config")
            );

            return element;
        }

        /// <summary>
        /// A null element leaves the current settings as they are.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            Config.FromXElement(element.Element("Config"));
        }

        #region IUniqueName members

        public Guid Id { get; private set; }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public string Version { get; private set; }

        #endregion

        #endregion

        #region Public members

        public ProViewer4Config Config { get; private set; }


        #endregion

        #region Configuration settings

        public DataSource DataSource { get; }
        public TextItem TextItem { get; }

        public event EventHandler ConfigurationChanged;

        /// <summary>
        /// The handler is copied into a local before the null check so the value tested is the one
        /// invoked; the call is handed to the application dispatcher through InvokeWithoutBlocking.
        /// </summary>
        private void NotifyConfigurationChanged()
        {
            var handler = ConfigurationChanged;

            if (handler != null)
            {
                Application.Current.Dispatcher.InvokeWithoutBlocking(() => handler(this, EventArgs.Empty));
            }
        }

        #endregion

        #region IProViewerSpecialization members

        /// <summary>
        /// Asks for a 1 MiB receive buffer where the stream supports it, then frames the stream
        /// with ProViewer4DataTransport.
        /// </summary>
        public StreamDataTransport CreateTransport(StreamResource streamResource)
        {
            if (streamResource is IConfigurableStreamResource configurableStreamResource)
            {
                configurableStreamResource.SetReceiveBufferSize(1024 * 1024);
            }

            return new ProViewer4DataTransport(streamResource);
        }

        public void HandleStreamingTelegram(RawDataReceivedEventArgs e)
        {
            // Telegrams shorter than the 14-byte header are ignored, and only the ping message
            // type is processed further.
            if (e.Data == null || e.Data.Length < HeaderLength)
            {
                return;
            }

            // Message Type Id: UINT32
            Utilities.ReadUint(e.Data, 0);
            // Message Type: UINT16
            ushort msgType = Utilities.ReadUshort(e.Data, 4);
            // Payload Length: UINT32
            uint payloadLength = Utilities.ReadUint(e.Data, 6);
            // Payload
            uint payloadOffset = HeaderLength + payloadLength;

            // Verify that it is a ping message
            if (msgType == PingMsgType)
            {
                // The JSON length must fit inside the telegram after the header. The binary image
                // area starts right after the JSON, at HeaderLength plus payloadLength; for a
                // 600-byte JSON that is offset 614, and every array offset in the JSON counts from
                // there.
                if (payloadLength > (uint)(e.Data.Length - HeaderLength))
                {
                    return;
                }

                string json = Encoding.ASCII.GetString(e.Data, HeaderLength, (int)payloadLength);
                // Deserialization errors propagate to ProViewer, which counts them as decode
                // exceptions; a null result or a missing ping_data list ends processing here.
                RootObject obj = JsonConvert.DeserializeObject<RootObject>(json);

                if (obj?.ping_data == null)
                {
                    return;
                }

                // Each entry is dispatched by its data_type. Null entries and unknown types are
                // skipped, and all entries share the ping's range and bearing limits.
                foreach (var item in obj.ping_data)
                {
                    if (item == null)
                    {
                        continue;
                    }

                    switch (item.data_type)
                    {
                        case DataTypeXY:
                            ProcessXY(e.SysTime, item, obj.start_range, obj.stop_range, e.Data, payloadOffset);
                            break;
                        case DataTypeRTheta:
                            ProcessRTheta(e.SysTime, item, obj.start_range, obj.stop_range, obj.min_bearing, obj.max_bearing, e.Data, payloadOffset);
                            break;
                        case DataTypePanTilt:
                            ProcessPanTilt(item);
                            break;
                        default:
                            break;
                    }

                }
            }
        }

        /// <summary>
        /// Ensures the image lies inside the telegram before any cell is read. It needs both
        /// parameter blocks, a non-negative array offset, and width times height two-byte cells
        /// ending within the buffer. For example, width 256 and height 500 need 256000 bytes from
        /// the image start. The long cast keeps that product from wrapping in 32 bits.
        /// </summary>
        private static bool IsImageInBuffer(Ping_Data item, byte[] data, uint payloadOffset)
        {
            if (item.data_params == null || item.array_params == null)
            {
                return false;
            }

            long start = payloadOffset + item.array_params.offset;
            long required = (long)item.data_params.width * item.data_params.height * 2;
            return item.array_params.offset >= 0 && start + required <= data.Length;
        }

        /// <summary>
        /// Builds an XY image view over the telegram bytes and publishes its cells above
        /// Config.MinIntensity as one LAS point cloud.
        /// </summary>
        private void ProcessXY(TimeSpan systemTime, Ping_Data item, float startRange, float stopRange,
            byte[] data, uint payloadOffset)
        {
            if (!IsImageInBuffer(item, data, payloadOffset))
            {
                return;
            }

            uint width = item.data_params.width;
            uint height = item.data_params.height;
            float pixelResolution = item.data_params.pixel_res;

            int elementSize = item.array_params.element_size;
            int numElements = item.array_params.num_elements;
            int arrayOffset = item.array_params.offset;
            // Absolute start of the image: the binary area start plus the array offset from the
            // JSON.
            int offsetToImageData = (int)payloadOffset + arrayOffset;

            var xyData = new XYData(
                data, offsetToImageData, numElements * elementSize,
                width, height, startRange, stopRange, pixelResolution);

            var lasTelegramObservation = xyData.ToLasTelegramObservation(systemTime, lasHeader, Config.MinIntensity);
            xyLasTelegramDataSource.Publish(lasTelegramObservation);
        }

        /// <summary>
        /// Publishes three products from one R-Theta image: the strongest return per beam as a
        /// scan, that profile as LAS, and every cell above the intensity threshold as a LAS point
        /// cloud. The angle and range windows come from Config; the image's bearing span comes from
        /// the ping.
        /// </summary>
        private void ProcessRTheta(TimeSpan systemTime, Ping_Data item, float startRange, float stopRange,
            float minAngle, float maxAngle, byte[] data, uint payloadOffset)
        {
            if (!IsImageInBuffer(item, data, payloadOffset))
            {
                return;
            }

            uint width = item.data_params.width;
            uint height = item.data_params.height;
            float rangeRes = item.data_params.range_res;
            float bearingRes = item.data_params.bearing_res;

            int elementSize = item.array_params.element_size;
            int numElements = item.array_params.num_elements;
            int arrayOffset = item.array_params.offset;
            int offsetToImageData = (int)payloadOffset + arrayOffset;

            var rThetaData = new RThetaData(
                data, offsetToImageData, numElements * elementSize,
                width, height, startRange, stopRange, rangeRes, minAngle, maxAngle, bearingRes);

            var scanDataObservation = rThetaData.ToScanDataObservation(systemTime, Config.MinIntensity);
            rThetaScanDataDataSource.Publish(scanDataObservation);

            // The profile ignores MinIntensity and uses only the configured angle and range
            // windows.
            var profileObservation = rThetaData.ProfileToLasTelegramObservation(systemTime, lasHeader,
                Config.MinAngle.DecimalDegrees, Config.MaxAngle.DecimalDegrees,
                Config.MinRange.Metres, Config.MaxRange.Metres);
            rThetaProfileLasTelegramDataSource.Publish(profileObservation);

            var lasTelegramObservation = rThetaData.ToLasTelegramObservation(systemTime, lasHeader, Config.MinIntensity,
                Config.MinAngle.DecimalDegrees, Config.MaxAngle.DecimalDegrees,
                Config.MinRange.Metres, Config.MaxRange.Metres);
            rThetaLasTelegramDataSource.Publish(lasTelegramObservation);
        }

        /// <summary>
        /// Writes one CSV line per scan value: the value, its angle in degrees, and the value
        /// projected by the sine onto x and by the cosine onto y, so 0 degrees points along y. The
        /// file is named from local time, for example 142305.47.csv.
        /// </summary>
        private static void SaveScanToFile(ScanDataObservation scanData)
        {
            var t = DateTime.Now;
            using (var sw = new StreamWriter(t.ToString("HHmmss.ff") + ".csv"))
            {
                double angle = scanData.StartAngle.DecimalDegrees;

                foreach (var value in scanData.Values)
                {
                    double angleRad = angle / 180 * Math.PI;
                    double x = Math.Sin(angleRad);
                    double y = Math.Cos(angleRad);

                    double x1 = value * x;
                    double y1 = value * y;

                    sw.WriteLine($"{value},{angle},{x1},{y1}");

                    angle += scanData.Step.DecimalDegrees;
                }
            }
        }

        /// <summary>
        /// Writes the raw LAS bytes to fileName, replacing any existing file. A null telegram
        /// writes nothing, and any I/O exception is printed to the console instead of thrown.
        /// </summary>
        private static void SaveLasToFile(LasTelegram las, string fileName)
        {
            if (las == null)
            {
                return;
            }

            try
            {
                using (var writer = new BinaryWriter(File.Open(fileName, FileMode.Create)))
                {
                    writer.Write(las.RawTelegram);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        public void Cleanup() { }

        private void ProcessPanTilt(Ping_Data item)
        {
            
        }


        #endregion

        #region Private members

        /// <summary>
        /// Replaces the config object as a whole; the dialog passes its own copy, so later edits in
        /// the dialog don't reach it.
        /// </summary>
        public void UpdateConfig(ProViewer4Config proViewer4Config)
        {
            Config = proViewer4Config;
            NotifyConfigurationChanged();
        }

        #endregion

        #region Data arrays
        /// <summary>
        /// A view onto a byte array holding a whole telegram: offset marks where the image starts,
        /// and Width and Height give its size. The array reference is held, not copied.
        /// </summary>
        public class DataArray<T>
        {
            protected T[] data;
            protected int offset;
            protected int count;
            public uint Width { get; }

            public uint Height { get; }

            public DataArray(T[] data, int offset, int count, uint width, uint height)
            {
                this.data = data;
                this.offset = offset;
                this.count = count;
                this.Width = width;
                this.Height = height;
            }

        }

        /// <summary>
        /// An image of square cells PixelResolution metres wide, with x centred on zero across the
        /// width and EndRange at row 0.
        /// </summary>
        public class XYData : DataArray<byte>
        {
            public double StartRange { get; }

            public double EndRange { get; }

            public double PixelResolution { get; }

            public XYData(byte[] data, int offset, int count, uint width, uint height, double startRange, double endRange, double pixelResolution) :
                base(data, offset, count, width, height)
            {
                StartRange = startRange;
                EndRange = endRange;
                PixelResolution = pixelResolution;
            }

            /// <summary>
            /// Emits one LAS point, with z zero, for each cell whose intensity is strictly greater
            /// than minIntensity; every point is stamped with the telegram's GPS time.
            /// </summary>
            public LasTelegramObservation ToLasTelegramObservation(TimeSpan systemTime, LasHeader lasHeader, ushort minIntensity)
            {
                double minX = double.MaxValue;
                double maxX = double.MinValue;
                double minY = double.MaxValue;
                double maxY = double.MinValue;

                double utcTime = GpsTime.UtcToGps(TimeController.UtcFromSystem(systemTime));

                var point = new PointRecord
                {
                    GpsTime = utcTime,
                    Z = 0
                };

                using (var bufferStream = new MemoryStream())
                {
                    uint ptCount = 0;

                    // Column i sits at x = topLeft + i * PixelResolution; with Width 400 and 0.05
                    // m cells, topLeft is -10 and the columns span -10 to 9.95.
                    double topLeft = -(Width * PixelResolution) / 2;
                    // Space for the header is left empty first. Once the bounds and count are
                    // known, the stream rewinds and the header is written into that gap.
                    bufferStream.Seek(lasHeader.HeaderSize, SeekOrigin.Begin);
                    using (var bufferWriter = new BinaryWriter(bufferStream))
                    {
                        for (int i = 0; i < Width; i++)
                        {
                            double x = topLeft + i * PixelResolution;
                            for (int j = 0; j < Height; j++)
                            {
                                // Cells are row-major, two bytes each, low byte first: row 2,
                                // column 3 of a 400-wide image starts (2*400+3)*2 = 1606 bytes
                                // after offset.
                                long offset = this.offset + (j * Width + i) * 2;
                                byte lo = data[offset];
                                ushort intensity = (ushort) (data[offset + 1] << 8 | lo);
                                if(intensity > minIntensity)
                                {
                                    // Row 0 is the far edge: y falls from EndRange by one cell per
                                    // row.
                                    double y = EndRange - j * PixelResolution;

                                    point.X = x;
                                    point.Y = y;
                                    point.Intensity = intensity;

                                    if (point.X < minX)
                                    {
                                        minX = point.X;
                                    }

                                    if (point.X > maxX)
                                    {
                                        maxX = point.X;
                                    }

                                    if (point.Y < minY)
                                    {
                                        minY = point.Y;
                                    }

                                    if (point.Y > maxY)
                                    {
                                        maxY = point.Y;
                                    }

                                    point.ToLasFormat1(bufferWriter, lasHeader);

                                    ptCount++;
                                }
                            }
                        }

                        // If no cell passes the threshold, the bounds keep their extreme initial
                        // values and the count is zero.
                        lasHeader.MinX = minX;
                        lasHeader.MaxX = maxX;
                        lasHeader.MinY = minY;
                        lasHeader.MaxY = maxY;
                        lasHeader.NumberOfPointRecords = ptCount;
                        lasHeader.LegacyNumberOfPointRecords = ptCount;

                        bufferStream.Seek(0, SeekOrigin.Begin);
                        lasHeader.Serialize(bufferWriter);

                        return new LasTelegramObservation(systemTime, LasTelegram.Create(bufferStream.ToArray()));
                    }
                }
            }
        }

        /// <summary>
        /// A range-bearing image: each column is a beam at StartAngle plus column times AngleRes
        /// degrees, and each row is a range bin counted down from EndRange by RangeRes.
        /// </summary>
        public class RThetaData : DataArray<byte>
        {
            public double StartRange { get; }

            public double EndRange { get; }

            public double RangeRes { get; }
            public double StartAngle { get; }

            public double EndAngle { get; }

            public double AngleRes { get; }

            public double GetColumnAngle(int column)
            {
                return StartAngle + column * AngleRes;
            }

            public RThetaData(byte[] data, int offset, int count, uint width, uint height, double startRange, double endRange, 
                double rangeRes, double startAngle, double endAngle, double angleRes) :
                base(data, offset, count, width, height)
            {
                StartRange = startRange;
                EndRange = endRange;
                RangeRes = rangeRes;
                StartAngle = startAngle;
                EndAngle = endAngle;
                AngleRes = angleRes;
            }

            /// <summary>
            /// For each beam, finds the row with the strongest intensity above minIntensity and
            /// stores its range as a 16-bit count. Millimetres are used unless StartRange +
            /// Height*RangeRes in millimetres exceeds 65535. Otherwise centimetres are used, so 80
            /// m becomes 8000. If no cell beats minIntensity, maxJ stays Height, one bin past the
            /// last row.
            /// </summary>
            public ScanDataObservation ToScanDataObservation(TimeSpan systemTime, ushort minIntensity)
            {
                var unit = (StartRange + (Height * RangeRes)) * 1000 > ushort.MaxValue ? 
                    ElleVo.Common.Units.LengthUnit.Centimetre : 
                    LengthUnit.Millimetre;
                int multiplier = unit == LengthUnit.Centimetre ? 100 : 1000;

                ushort[] values = new ushort[Width];

                for (int i = 0; i < Width; ++i)
                {
                    int maxJ = (int)Height;
                    ushort maxIntensity = minIntensity;

                    for (int j = 0; j < Height; ++j)
                    {
                        long offset = this.offset + (j * Width + i) * 2;
                        byte lo = data[offset];
                        // The comparison is strict, so on a tie the earlier row, nearer EndRange,
                        // is kept.
                        ushort intensity = (ushort)(data[offset + 1] << 8 | lo);
                        if(intensity > maxIntensity)
                        {
                            maxIntensity = intensity;
                            maxJ = j;
                        }
                    }

                    // Example: EndRange 20, RangeRes 0.02 and a peak at row 100 give 18 m, stored
                    // as 18000 millimetres.
                    double range = EndRange - maxJ * RangeRes;
                    values[i] = (ushort)(range * multiplier);
                }

                return new ScanDataObservation(systemTime, 
                    Angle.FromDegrees(StartAngle), Angle.FromDegrees(AngleRes),
                    unit, Scale.FromUnity(1), values);
            }

            /// <summary>
            /// Turns every cell above minIntensity that falls inside the angle and range windows
            /// into a point at r times sine and r times cosine of the beam angle, so 0 degrees lies
            /// along +y and positive angles lean toward +x.
            /// </summary>
            public LasTelegramObservation ToLasTelegramObservation(TimeSpan systemTime, LasHeader lasHeader, ushort minIntensity,
                double minAngle, double maxAngle, double minRange, double maxRange)
            {
                double minX = double.MaxValue;
                double maxX = double.MinValue;
                double minY = double.MaxValue;
                double maxY = double.MinValue;

                double utcTime = GpsTime.UtcToGps(TimeController.UtcFromSystem(systemTime));

                var point = new PointRecord
                {
                    GpsTime = utcTime,
                    Z = 0
                };

                using (var bufferStream = new MemoryStream())
                {
                    uint ptCount = 0;

                    bufferStream.Seek(lasHeader.HeaderSize, SeekOrigin.Begin);
                    using (var bufferWriter = new BinaryWriter(bufferStream))
                    {
                        for (int i = 0; i < Width; ++i)
                        {
                            double th = StartAngle + i * AngleRes;

                            // Whole beams outside the angle window are skipped before any of their
                            // cells are read.
                            if (th < minAngle || th > maxAngle)
                            {
                                continue;
                            }

                            // Sine and cosine are taken once per beam and scaled by each cell's
                            // range below; at 30 degrees and 10 m the point is (5, 8.66).
                            double x = Math.Sin(th / 180 * Math.PI);
                            double y = Math.Cos(th / 180 * Math.PI);

                            for (int j = 0; j < Height; ++j)
                            {
                                long offset = this.offset + (j * Width + i) * 2;
                                byte lo = data[offset];
                                ushort intensity = (ushort) (data[offset + 1] << 8 | lo);
                                if (intensity > minIntensity)
                                {
                                    double r = EndRange - j * RangeRes;

                                    if (r < minRange || r > maxRange)
                                    {
                                        continue;
                                    }

                                    point.X = r * x;
                                    point.Y = r * y;
                                    point.Intensity = intensity;

                                    if (point.X < minX)
                                    {
                                        minX = point.X;
                                    }

                                    if (point.X > maxX)
                                    {
                                        maxX = point.X;
                                    }

                                    if (point.Y < minY)
                                    {
                                        minY = point.Y;
                                    }

                                    if (point.Y > maxY)
                                    {
                                        maxY = point.Y;
                                    }

                                    point.ToLasFormat1(bufferWriter, lasHeader);

                                    ptCount++;
                                }
                            }
                        }

                        lasHeader.MinX = minX;
                        lasHeader.MaxX = maxX;
                        lasHeader.MinY = minY;
                        lasHeader.MaxY = maxY;
                        lasHeader.NumberOfPointRecords = ptCount;
                        lasHeader.LegacyNumberOfPointRecords = ptCount;

                        bufferStream.Seek(0, SeekOrigin.Begin);
                        lasHeader.Serialize(bufferWriter);

                        return new LasTelegramObservation(systemTime, LasTelegram.Create(bufferStream.ToArray()));
                    }
                }
            }

            

            /// <summary>
            /// Emits exactly one point per beam inside the angle window: the strongest cell within
            /// the range window, placed at that cell's range along the beam, with its intensity.
            /// With no intensity threshold, every beam in the window contributes. A beam with no
            /// in-range cell above zero is placed one bin past the last row, with intensity 0.
            /// </summary>
            public LasTelegramObservation ProfileToLasTelegramObservation(TimeSpan systemTime, LasHeader lasHeader,
                double minAngle, double maxAngle, double minRange, double maxRange)
            {
                double minX = double.MaxValue;
                double maxX = double.MinValue;
                double minY = double.MaxValue;
                double maxY = double.MinValue;

                double utcTime = GpsTime.UtcToGps(TimeController.UtcFromSystem(systemTime));

                var point = new PointRecord
                {
                    GpsTime = utcTime,
                    Z = 0
                };

                using (var bufferStream = new MemoryStream())
                {
                    uint ptCount = 0;

                    bufferStream.Seek(lasHeader.HeaderSize, SeekOrigin.Begin);
                    using (var bufferWriter = new BinaryWriter(bufferStream))
                    {
                        for (int i = 0; i < Width; ++i)
                        {
                            double th = StartAngle + i * AngleRes;

                            if (th < minAngle || th > maxAngle)
                            {
                                continue;
                            }

                            double x = Math.Sin(th / 180 * Math.PI);
                            double y = Math.Cos(th / 180 * Math.PI);

                            int maxJ = (int)Height;
                            ushort maxIntensity = 0;
                            for (int j = 0; j < Height; ++j)
                            {
                                long offset = this.offset + (j * Width + i) * 2;
                                double r = EndRange - j * RangeRes;

                                // Cells outside the range window are skipped without reading their
                                // bytes.
                                if (r < minRange || r > maxRange)
                                {
                                    continue;
                                }
                                byte lo = data[offset];
                                ushort intensity = (ushort) (data[offset + 1] << 8 | lo);
                                if (intensity > maxIntensity)
                                {
                                    maxIntensity = intensity;
                                    maxJ = j;
                                }
                            }

                            double range = EndRange - maxJ * RangeRes;

                            point.X = range * x;
                            point.Y = range * y;
                            point.Intensity = maxIntensity;

                            if (point.X < minX)
                            {
                                minX = point.X;
                            }

                            if (point.X > maxX)
                            {
                                maxX = point.X;
                            }

                            if (point.Y < minY)
                            {
                                minY = point.Y;
                            }

                            if (point.Y > maxY)
                            {
                                maxY = point.Y;
                            }

                            point.ToLasFormat1(bufferWriter, lasHeader);

                            ptCount++;
                        }

                        lasHeader.MinX = minX;
                        lasHeader.MaxX = maxX;
                        lasHeader.MinY = minY;
                        lasHeader.MaxY = maxY;
                        lasHeader.NumberOfPointRecords = ptCount;
                        lasHeader.LegacyNumberOfPointRecords = ptCount;

                        bufferStream.Seek(0, SeekOrigin.Begin);
                        lasHeader.Serialize(bufferWriter);

                        return new LasTelegramObservation(systemTime, LasTelegram.Create(bufferStream.ToArray()));
                    }
                }
            }
        }
        #endregion
    }

    #region Data classes
    /// <summary>
    /// Shape of the JSON payload; JsonConvert fills these properties by matching them to the JSON
    /// keys by name.
    /// </summary>
    public class RootObject
    {
        public uint head_id { get; set; }
        public uint ping_index { get; set; }
        public double timestamp { get; set; }
        /// <summary>
        /// Range and bearing limits of the ping, passed to every image converter.
        /// </summary>
        public float start_range { get; set; }
        public float stop_range { get; set; }
        public float sound_speed { get; set; }
        public float min_bearing { get; set; }
        public float max_bearing { get; set; }
        public Features features { get; set; }
        public Ping_Data[] ping_data { get; set; }
    }

    public class Features
    {
        public string mosaic { get; set; }
    }

    public class Ping_Data
    {
        public string data_type { get; set; }
        public Data_Params data_params { get; set; }
        public Array_Params array_params { get; set; }
        public Array_Collection[] array_collection { get; set; }
    }

    public class Data_Params
    {
        public uint width { get; set; }
        public uint height { get; set; }
        public float pixel_res { get; set; }
        public uint beam_count { get; set; }
        public float range_res { get; set; }
        public float bearing_res { get; set; }
        public float pan_angle { get; set; }
        public float tilt_angle { get; set; }
        public ushort intensity_thresh { get; set; }
        public int detection_count { get; set; }
        public float min_separation { get; set; }
        public string lock_state { get; set; }
        public Target[] targets { get; set; }
    }

    public class Target
    {
        public uint id { get; set; }
        public string name { get; set; }
        public float range { get; set; }
        public float bearing { get; set; }
        public string selection_state { get; set; }
        public float quality { get; set; }
    }

    /// <summary>
    /// Locates an entry's binary array; offset counts from the start of the binary area after the
    /// JSON.
    /// </summary>
    public class Array_Params
    {
        public string type { get; set; }
        public int element_size { get; set; }
        public int num_elements { get; set; }
        public int offset { get; set; }
    }

    public class Array_Collection
    {
        public string type { get; set; }
        public int element_size { get; set; }
        public int num_elements { get; set; }
        public int offset { get; set; }
    }

    #endregion

    static class Utilities
    {

        /// <summary>
        /// Reads the most significant byte first: bytes 00 00 02 58 give 600.
        /// </summary>
        public static uint ReadUint(byte[] data, int offset)
        {
            return ((uint)data[offset] << 24) + ((uint)data[offset + 1] << 16) + ((uint)data[offset + 2] << 8) +
                   data[offset + 3];
        }

        public static ushort ReadUshort(byte[] data, int offset)
        {
            return (ushort)((data[offset] << 8) + data[offset + 1]);
        }

        public static void Swap(byte[] data, int offset, int count)
        {
            byte first = data[offset + 1];
            Buffer.BlockCopy(data, offset + 1, data, offset, count-1);
            data[offset] = first; 
        }

    }
}
