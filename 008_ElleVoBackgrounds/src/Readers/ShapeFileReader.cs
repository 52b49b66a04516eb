/*
 * Reads a binary shape file into a header and a list of typed records. Load must run first: it
 * opens the file read-only, parses the header, then loops over the records. For each one it
 * dispatches on the shape type to the matching subclass reader and skips bytes for types it does
 * not handle. Bounds, Shapes and IsGeographic only read the state that Load leaves behind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.IO;
using System.Diagnostics;

namespace ElleVo.Backgrounds.Readers
{
    public class ShapeFileReader
    {
        private string fileName;
        private Header header;
        private List<ShapeRecord> shapes;

        public ShapeFileReader(string filename)
        {
            this.FileName = filename;
        }

        public string FileName
        {
            get { return fileName; }
            private set { fileName = value; }
        }

        /// <summary>
        /// The header stays null until Load has read it, so this throws NullReferenceException
        /// before then; IsGeographic has the same precondition.
        /// </summary>
        public Rect Bounds { get { return header.Bounds; } }
        public IList<ShapeRecord> Shapes { get { return shapes; } }

        /// <summary>
        /// Each call starts a fresh list, so records from an earlier call never remain. Records
        /// read before an error are kept.
        /// </summary>
        public void Load()
		{
			shapes = new List<ShapeRecord>();
			try
			{
				using (FileStream fs = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					using (BinaryReader reader = new BinaryReader(fs))
					{
						header = Header.FromBinaryReader(reader);
						while (reader.BaseStream.Position != reader.BaseStream.Length)
						{
							ShapeRecord cr;
							// Running out of bytes while reading a record head ends the loop
							// quietly, which also covers trailing bytes shorter than a full head.
							try
							{
								cr = ShapeRecord.FromBinaryReader(reader); //Read common parts of record header
							}
							catch (EndOfStreamException)
							{
								//Reached end of file
								break;
							}

							switch (cr.Shape)
							{
								case ShapeType.Polygon:
									var shpPolygon = PolygonRecord.FromBinaryReader(cr, reader);
									shapes.Add(shpPolygon);
									break;
								case ShapeType.PolyLine:
									var shpPoly = PolyLineRecord.FromBinaryReader(cr, reader);
									shapes.Add(shpPoly);
									break;
                                case ShapeType.PolyLineZ:
									var polyLineZ = PolyLineZRecord.FromBinaryReader(cr, reader);
									shapes.Add(polyLineZ);
									break;
                                case ShapeType.Point:
                                    var point = PointRecord.FromBinaryReader(cr, reader);
                                    shapes.Add(point);
                                    break;
                                case ShapeType.PointZ:
                                    var pointz = PointZRecord.FromBinaryReader(cr, reader);
                                    shapes.Add(pointz);
                                    break;
								default:
									// ContentLength is doubled to get bytes, and the 4 removed are
									// the shape type integer already read. For example,
									// ContentLength 10 skips 16 bytes.
									int contentLength = cr.ContentLength * 2 - 4;//content length of fixed record
									reader.ReadBytes(contentLength);//skip over record
									break;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any other failure, including InvalidDataException from the record readers, only
				// writes its message to the trace and stops loading.
				Trace.WriteLine(ex.Message);
			}
		}

		public bool IsGeographic()
		{
			// The rectangle spans X -180..180 and Y -90..90, and Contains includes the edges.
			// Bounds of X 5..10, Y 40..50 return true, while X 500000..600000 return false.
			var wgs84bounds = new Rect(-180, -90, 360, 180);
			var fileBounds = header.Bounds;
			if (wgs84bounds.Contains(fileBounds))
			{
				return true;
			}
			return false;
		}

    }
}
