/*
 * Lets a user browse the EPSG registry through bindable lists and commands, and holds two file
 * readers. Each list command opens its own EPSG context and runs a query for non-deprecated
 * coordinate reference systems, coordinate operations, coordinate systems or datums. It
 * materialises the rows before the context is disposed, then stores them in a property that the
 * view binds to. The matching selection setters turn the chosen row into a richer model object and
 * wrap it in a detail view model, which raises its own change notification. The class can also
 * parse a pair of binary grid files into a local array, and load GML polygon files into
 * SqlGeometry lists keyed by an area code.
 */
using Microsoft.SqlServer.Types;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Xml.Linq;
using ElleVo.Common.Commands;
using ElleVo.EPSGModel;
using ElleVo.Framework;
using ElleVo.Geodetics.Models;
using ElleVo.Geodetics.ViewModels;

namespace ElleVo.Geodetics.Utilities.ViewModels
{
    public class EpsgViewModel : WindowBase
    {
        /// <summary>
        /// Creates the two observable collections that ReadCoordSystem and ReadDatum later clear
        /// and refill in place. Those commands assume the collections already exist. A failure here
        /// is reported in a message box showing the innermost exception's message, and the
        /// exception is not rethrown.
        /// </summary>
        public EpsgViewModel()
        {
            try
            {
                CoordSystemList = new ObservableCollection<epsg_coordinatesystem>();
                DatumList = new ObservableCollection<epsg_datum>();
            }
            catch (Exception e)
            {
                MessageBox.Show(string.Format(e.GetBaseException().Message), "Error");
            }
        }

        /// <summary>
        /// Holds the rows from the most recent CRS list command. Each command replaces the whole
        /// sequence instead of editing it.
        /// </summary>
        private IEnumerable<epsg_coordinatereferencesystem> crsList;

        public IEnumerable<epsg_coordinatereferencesystem> CrsList
        {
            get => crsList;
            set
            {
                // The comparison is by reference. Assigning a new list raises the notification
                // even when its contents match the old one. Assigning the same instance again does
                // nothing.
                if (value != crsList)
                {
                    crsList = value;
                    NotifyOfPropertyChange("CrsList");
                }
            }
        }

        private epsg_coordinatereferencesystem selectedCoord_Ref_System;
        /// <summary>
        /// Stores the chosen row without raising a notification for this property. For a non-null
        /// row, it builds a model from the row's code and picks the detail view model by kind. If
        /// Create returns null, SelectedCrs keeps whatever it held before.
        /// </summary>
        public epsg_coordinatereferencesystem SelectedCoord_Ref_System
        {
            get => selectedCoord_Ref_System;
            set
            {
                selectedCoord_Ref_System = value;
                if (selectedCoord_Ref_System == null)
                    return;

                var crs = CoordinateReferenceSystem.Create(selectedCoord_Ref_System.coord_ref_sys_code);
                if (crs != null)
                {
                    // A compound CRS gets the compound-specific view model, and every other kind
                    // gets the general one. Both go into the same property, typed as the general
                    // view model.
                    if (crs.CoordinateReferenceSystemKind == CoordinateReferenceSystemKind.Compound)
                        SelectedCrs = new CompoundCoordinateReferenceSystemViewModel(crs);
                    else
                        SelectedCrs = new CoordinateReferenceSystemViewModel(crs);
                }
            }
        }

        private CoordinateReferenceSystemViewModel selectedCrs;

        public CoordinateReferenceSystemViewModel SelectedCrs
        {
            get => selectedCrs;
            set
            {
                if (value != selectedCrs)
                {
                    selectedCrs = value;
                    NotifyOfPropertyChange("SelectedCrs");
                }
            }
        }

        /// <summary>
        /// The command is created on first access and cached, so every later get returns the same
        /// instance. Its can-execute predicate always returns true.
        /// </summary>
        private RelayCommand listEllipsoidalCrsCommand;

        public ICommand ListEllipsoidalCrsCommand
        {
            get
            {
                if (listEllipsoidalCrsCommand == null)
                {
                    listEllipsoidalCrsCommand = new RelayCommand(
                        param =>
                        {
                            ListEllipsoidalCrs();
                        },
                        param => true
                    );
                }

                return listEllipsoidalCrsCommand;
            }
        }

        /// <summary>
        /// Clears the detail pane first so that a CRS from an earlier list is not shown next to the
        /// new one. ToList runs the query while the context is still open; the list is used after
        /// the using block disposes the context.
        /// </summary>
        private void ListEllipsoidalCrs()
        {
            SelectedCrs = null;
            using (var epsg = EPSGContextFactory.EpsgContext())
            {
                // Takes three kinds together: 2D geographic, 3D geographic and geocentric. All
                // other kinds, and deprecated rows, are left out.
                var crss = (epsg.epsg_coordinatereferencesystems
                    .Where(crs => crs.deprecated == false && (crs.coord_ref_sys_kind == "geographic 2D" ||
                                                              crs.coord_ref_sys_kind == "geographic 3D" ||
                                                              crs.coord_ref_sys_kind == "geocentric"))).ToList();
                // Sorts by name with string.CompareTo, which is culture-sensitive. The projected,
                // compound, vertical and engineering lists are not sorted and keep the order the
                // query returns.
                crss.Sort((a, b) => a.coord_ref_sys_name.CompareTo(b.coord_ref_sys_name));
                CrsList = crss;
            }
        }

        private RelayCommand listProjectedCrsCommand;

        public ICommand ListProjectedCrsCommand
        {
            get
            {
                if (listProjectedCrsCommand == null)
                {
                    listProjectedCrsCommand = new RelayCommand(
                        param =>
                        {
                            ListProjectedCrs();
                        },
                        param => true
                    );
                }

                return listProjectedCrsCommand;
            }
        }

        /// <summary>
        /// Same pattern as ListEllipsoidalCrs, but for the single kind "projected" and with no
        /// sorting.
        /// </summary>
        private void ListProjectedCrs()
        {
            SelectedCrs = null;
            using (var epsg = EPSGContextFactory.EpsgContext())
            {
                var crss = (epsg.epsg_coordinatereferencesystems
                    .Where(crs => crs.deprecated == false && crs.coord_ref_sys_kind == "projected")).ToList();
                CrsList = crss;
            }
        }
        private RelayCommand listCompoundCrsCommand;

        public ICommand ListCompoundCrsCommand
        {
            get
            {
                if (listCompoundCrsCommand == null)
                {
                    listCompoundCrsCommand = new RelayCommand(
                        param =>
                        {
                            ListCompoundCrs();
                        },
                        param => true
                    );
                }

                return listCompoundCrsCommand;
            }
        }

        /// <summary>
        /// Lists non-deprecated compound CRSs in query order. It first resets SelectedCrs like the
        /// other CRS list methods.
        /// </summary>
        private void ListCompoundCrs()
        {
            SelectedCrs = null;
            using (var epsg = EPSGContextFactory.EpsgContext())
            {
                var crss = (epsg.epsg_coordinatereferencesystems
                    .Where(crs => crs.deprecated == false && crs.coord_ref_sys_kind == "compound")).ToList();
                CrsList = crss;
            }
        }

        private RelayCommand listVerticalCrsCommand;

        public ICommand ListVerticalCrsCommand
        {
            get
            {
                if (listVerticalCrsCommand == null)
                {
                    listVerticalCrsCommand = new RelayCommand(
                        param =>
                        {
                            VerticalCrsCommand();
                        },
                        param => true
                    );
                }

                return listVerticalCrsCommand;
            }
        }

        /// <summary>
        /// Lists non-deprecated vertical CRSs in query order. It clears the current detail view
        /// model first.
        /// </summary>
        private void VerticalCrsCommand()
        {
            SelectedCrs = null;
            using (var epsg = EPSGContextFactory.EpsgContext())
            {
                var crss = (epsg.epsg_coordinatereferencesystems
                    .Where(crs => crs.deprecated == false && crs.coord_ref_sys_kind == "vertical")).ToList();
                CrsList = crss;
            }
        }

        private RelayCommand listEngineeringCrsCommand;

        public ICommand ListEngineeringCrsCommand
        {
            get
            {
                if (listEngineeringCrsCommand == null)
                {
                    listEngineeringCrsCommand = new RelayCommand(
                        param =>
                        {
                            EngineeringCrsCommand();
                        },
                        param => true
                    );
                }

                return listEngineeringCrsCommand;
            }
        }

        /// <summary>
        /// Lists non-deprecated engineering CRSs in query order. It clears the current detail view
        /// model first.
        /// </summary>
        private void EngineeringCrsCommand()
        {
            SelectedCrs = null;
            using (var epsg = EPSGContextFactory.EpsgContext())
            {
                var crss = (epsg.epsg_coordinatereferencesystems
                    .Where(crs => crs.deprecated == false && crs.coord_ref_sys_kind == "engineering")).ToList();
                CrsList = crss;
            }
        }

        /// <summary>
        /// Holds the operation row selected from TransformList.
        /// </summary>
        private epsg_coordoperation selectedCoord_Op;

        public epsg_coordoperation SelectedCoord_Op
        {
            get => selectedCoord_Op;
            // For a non-null row, it builds the operation from its code alone, using the code-only
            // Create overload with no caller-supplied context. If Create returns null, the
            // previous SelectedTransformViewModel stays in place.
            set
            {
                selectedCoord_Op = value;
                if (selectedCoord_Op == null)
                    return;

                var transform = CoordinateOperation.Create(selectedCoord_Op.coord_op_code);
                if (transform != null)
                {
                    SelectedTransformViewModel = new TransformViewModel(transform);
                }
            }
        }

        /// <summary>
        /// Shared by ListTransforms and ListVerticalTransforms. Whichever ran last decides what the
        /// view shows.
        /// </summary>
        private IEnumerable<epsg_coordoperation> transformList;

        public IEnumerable<epsg_coordoperation> TransformList
        {
            get => transformList;
            set
            {
                if (value != transformList)
                {
                    transformList = value;
                    NotifyOfPropertyChange("TransformList");
                }
            }
        }

        private TransformViewModel selectedTransformViewModel;

        /// <summary>
        /// Raises the notification only when a different instance is assigned. Re-selecting the
        /// same row still builds a new view model, so a notification fires.
        /// </summary>
        public TransformViewModel SelectedTransformViewModel
        {
            get => selectedTransformViewModel;
            set
            {
                if (value != selectedTransformViewModel)
                {
                    selectedTransformViewModel = value;
                    NotifyOfPropertyChange("SelectedTransformViewModel");
                }
            }
        }

        private RelayCommand listTransformsCommand;

        public ICommand ListTransformsCommand
        {
            get
            {
                if (listTransformsCommand == null)
                {
                    listTransformsCommand = new RelayCommand(
                        param =>
                        {
                            ListTransforms();
                        },
                        param => true
                    );
                }

                return listTransformsCommand;
            }
        }

        /// <summary>
        /// Keeps both plain transformations and concatenated operations, sorted by name. Unlike the
        /// CRS list methods, it does not clear the current detail view model.
        /// </summary>
        private void ListTransforms()
        {
            using (var epsg = EPSGContextFactory.EpsgContext())
            {
                var transforms = (epsg.epsg_coordoperations
                    .Where(co => co.deprecated == false &&
                                 (co.coord_op_type == "transformation" ||
                                  co.coord_op_type == "concatenated operation"))).ToList();
                transforms.Sort((a, b) => a.coord_op_name.CompareTo(b.coord_op_name));
                TransformList = transforms;
            }
        }

        private RelayCommand listVerticalTransformsCommand;

        public ICommand ListVerticalTransformsCommand
        {
            get
            {
                if (listVerticalTransformsCommand == null)
                {
                    listVerticalTransformsCommand = new RelayCommand(
                        param =>
                        {
                            ListVerticalTransforms();
                        },
                        param => true
                    );
                }

                return listVerticalTransformsCommand;
            }
        }

        /// <summary>
        /// Starts from the same query as ListTransforms. It then keeps only the operations whose
        /// source CRS is vertical; the target CRS is not checked.
        /// </summary>
        private void ListVerticalTransforms()
        {
            using (var epsg = EPSGContextFactory.EpsgContext())
            {
                var transforms = (epsg.epsg_coordoperations
                    .Where(co => co.deprecated == false &&
                                 (co.coord_op_type == "transformation" ||
                                  co.coord_op_type == "concatenated operation"))).ToList();

                var verticalTransforms = new List<epsg_coordoperation>();
                foreach (var transform in transforms)
                {
                    // Runs one extra query per operation, inside the same open context, to look up
                    // its source CRS. If no CRS row has that code, First throws
                    // InvalidOperationException. The command then stops and TransformList keeps
                    // its previous value.
                    var result = epsg.epsg_coordinatereferencesystems
                        .Where(c => c.coord_ref_sys_code == transform.source_crs_code).First();
                    if (result.coord_ref_sys_kind == "vertical")
                        verticalTransforms.Add(transform);
                }

                verticalTransforms.Sort((a, b) => a.coord_op_name.CompareTo(b.coord_op_name));
                TransformList = verticalTransforms;
            }
        }

        private epsg_coordoperation selectedConversionCoord_Op;

        /// <summary>
        /// Unlike SelectedCoord_Op, this setter opens its own context and fetches the row again by
        /// code. It passes both the context and the row to Create, so the context stays alive while
        /// the conversion is built.
        /// </summary>
        public epsg_coordoperation SelectedConversionCoord_Op
        {
            get => selectedConversionCoord_Op;
            set
            {
                selectedConversionCoord_Op = value;
                if (selectedConversionCoord_Op == null)
                    return;

                using (var epsg = EPSGContextFactory.EpsgContext())
                {
                    // First throws InvalidOperationException if no operation has the selected
                    // code. The exception propagates out of the property setter.
                    var transformOp = epsg.epsg_coordoperations.Where(o =>
                        o.coord_op_code == selectedConversionCoord_Op.coord_op_code).First();

                    var conversion = CoordinateOperation.Create(epsg, transformOp);
                    // If Create returns null, the previous SelectedConversionViewModel stays in
                    // place.
                    if (conversion != null)
                    {
                        SelectedConversionViewModel = new ConversionViewModel(conversion);
                    }
                }
            }
        }

        private IEnumerable<epsg_coordoperation> conversionList;

        public IEnumerable<epsg_coordoperation> ConversionList
        {
            get => conversionList;
            set
            {
                if (value != conversionList)
                {
                    conversionList = value;
                    NotifyOfPropertyChange("ConversionList");
                }
            }
        }

        private ConversionViewModel selectedConversionViewModel;

        public ConversionViewModel SelectedConversionViewModel
        {
            get => selectedConversionViewModel;
            set
            {
                if (value != selectedConversionViewModel)
                {
                    selectedConversionViewModel = value;
                    NotifyOfPropertyChange("SelectedConversionViewModel");
                }
            }
        }

        private RelayCommand listConversionsCommand;

        public ICommand ListConversionsCommand
        {
            get
            {
                if (listConversionsCommand == null)
                {
                    listConversionsCommand = new RelayCommand(
                        param =>
                        {
                            ListConversion();
                        },
                        param => true
                    );
                }

                return listConversionsCommand;
            }
        }

        /// <summary>
        /// Lists non-deprecated conversions that have a method code, in query order. Rows with a
        /// null method code are skipped.
        /// </summary>
        private void ListConversion()
        {
            using (var epsg = EPSGContextFactory.EpsgContext())
            {
                var conversionCoordOpks = (epsg.epsg_coordoperations
                    .Where(co =>
                        co.deprecated == false && co.coord_op_type == "conversion" && co.coord_op_method_code != null)).ToList();
                ConversionList = conversionCoordOpks;
            }
        }

        //*************************************Coordinate Systems*************************************
        public ObservableCollection<epsg_coordinatesystem> CoordSystemList { get; set; }

        private epsg_coordinatesystem selectedCoordSystem;

        /// <summary>
        /// Every non-null assignment builds a fresh view model from the system's code, even when
        /// the same row is chosen again.
        /// </summary>
        public epsg_coordinatesystem SelectedCoordSystem
        {
            get => selectedCoordSystem;
            set
            {
                selectedCoordSystem = value;
                if (selectedCoordSystem == null)
                    return;

                CoordinateSystemVM = new CoordinateSystemViewModel(selectedCoordSystem.coord_sys_code);
            }
        }

        private CoordinateSystemViewModel coordinateSystemVM;

        /// <summary>
        /// Raises the notification on every assignment, including the same instance or null. The
        /// list properties above raise it only on a change.
        /// </summary>
        public CoordinateSystemViewModel CoordinateSystemVM
        {
            get => coordinateSystemVM;
            set
            {
                coordinateSystemVM = value;
                NotifyOfPropertyChange("CoordinateSystemVM");
            }
        }

        private RelayCommand readCoordSystemCommand;

        public ICommand ReadCoordSystemCommand
        {
            get
            {
                if (readCoordSystemCommand == null)
                {
                    readCoordSystemCommand = new RelayCommand(
                        param =>
                        {
                            ReadCoordSystem();
                        },
                        param => true
                    );
                }

                return readCoordSystemCommand;
            }
        }


        /// <summary>
        /// Clears the bound collection and then adds each row one by one. Each Add raises its own
        /// collection-changed event. The query is enumerated inside the using block, so the context
        /// is open while rows stream in.
        /// </summary>
        private void ReadCoordSystem()
        {
            CoordSystemList.Clear();

            using (var epsg = EPSGContextFactory.EpsgContext())
            {
                var coordSystems = epsg.epsg_coordinatesystems.Where(c => c.deprecated == false);

                foreach (var coordSys in coordSystems)
                {
                    CoordSystemList.Add(coordSys);
                }
            }
        }

        //*************************************Datum*************************************
        public ObservableCollection<epsg_datum> DatumList { get; set; }

        private epsg_datum selectedDatum;

        /// <summary>
        /// Wraps the EPSG row in a Datum model and then in a view model. Each non-null assignment
        /// replaces DatumVM with a new instance.
        /// </summary>
        public epsg_datum SelectedDatum
        {
            get => selectedDatum;
            set
            {
                selectedDatum = value;
                if (selectedDatum == null)
                    return;

                DatumVM = new DatumViewModel(new Datum(selectedDatum));
            }
        }

        private DatumViewModel datumVM;

        public DatumViewModel DatumVM
        {
            get => datumVM;
            set
            {
                datumVM = value;
                NotifyOfPropertyChange("DatumVM");
            }
        }

        private RelayCommand readDatumCommand;

        public ICommand ReadDatumCommand
        {
            get
            {
                if (readDatumCommand == null)
                {
                    readDatumCommand = new RelayCommand(
                        param =>
                        {
                            ReadDatum();
                        },
                        param => true
                    );
                }

                return readDatumCommand;
            }
        }

        /// <summary>
        /// Works like ReadCoordSystem: clear, then add each non-deprecated datum while the context
        /// is open.
        /// </summary>
        private void ReadDatum()
        {
            DatumList.Clear();

            using (var epsg = EPSGContextFactory.EpsgContext())
            {
                var datums = epsg.epsg_datums.Where(c => c.deprecated == false);

                foreach (var datum in datums)
                {
                    DatumList.Add(datum);
                }
            }
        }

        //*************************************Experimental*************************************
        private RelayCommand readNadConCommand;

        public ICommand ReadNadConCommand
        {
            get
            {
                if (readNadConCommand == null)
                {
                    readNadConCommand = new RelayCommand(
                        param =>
                        {
                            ReadNadCon();
                        },
                        param => true
                    );
                }

                return readNadConCommand;
            }
        }

        /// <summary>
        /// Both file names are relative, so they resolve against the process's current directory.
        /// If either file is missing, the method returns without doing anything.
        /// </summary>
        private void ReadNadCon()
        {
            var latgriddir = "conus.las";
            var longriddir = "conus.los";
            if (File.Exists(latgriddir) && File.Exists(longriddir))
            {
                var latFile = File.Open(latgriddir, FileMode.Open, FileAccess.Read, FileShare.Read);
                var lonFile = File.Open(longriddir, FileMode.Open, FileAccess.Read, FileShare.Read);
                var latBinaryReader = new BinaryReader(latFile);
                var lonBinaryReader = new BinaryReader(lonFile);
                var enc = new System.Text.ASCIIEncoding();
                // Reads a 56-byte block and then an 8-byte block. Each is decoded as ASCII and the
                // text is thrown away, which only moves the reader past them.
                var buf = latBinaryReader.ReadBytes(56);
                enc.GetString(buf);
                buf = latBinaryReader.ReadBytes(8);
                enc.GetString(buf);
                //lat_file header section
                var nGridLonCount = latBinaryReader.ReadInt32();
                var nGridLatCount = latBinaryReader.ReadInt32();
                var nGridType = latBinaryReader.ReadInt32();
                var fStartLat = latBinaryReader.ReadSingle();
                var fStartLon = latBinaryReader.ReadSingle();
                var fStepLat = latBinaryReader.ReadSingle();
                var fStepLon = latBinaryReader.ReadSingle();
                var fExtra1 = latBinaryReader.ReadSingle();
                //long_file header section
                buf = lonBinaryReader.ReadBytes(56);
                enc.GetString(buf);
                buf = lonBinaryReader.ReadBytes(8);
                enc.GetString(buf);
                var nTestLonCount = lonBinaryReader.ReadInt32();
                var nTestLatCount = lonBinaryReader.ReadInt32();
                var nTestGridType = lonBinaryReader.ReadInt32();
                var fTestStartLat = lonBinaryReader.ReadSingle();
                var fTestStartLon = lonBinaryReader.ReadSingle();
                var fTestStepLat = lonBinaryReader.ReadSingle();
                var fTestStepLon = lonBinaryReader.ReadSingle();
                var fTestExtra1 = lonBinaryReader.ReadSingle();

                // The byte length of one stored row, which holds count + 1 floats of 4 bytes each.
                // For example, a count of 10 gives 4 × 11 = 44 bytes.
                var nRowLength = 4 * (nTestLonCount + 1);
                // The seek is absolute from the start of each file, so reading resumes at byte
                // nRowLength. Both readers move to the same offset and stay in step.
                latBinaryReader.BaseStream.Position = nRowLength;
                lonBinaryReader.BaseStream.Position = nRowLength;
                // The array is indexed [row, column] and is local to this method. It is dropped
                // when the method returns.
                var dsLoadGrid = new DLatAndLon[nTestLatCount, nTestLonCount];
                for (var j = 0; j < nTestLatCount; j++)
                {
                    // Starting at -1 reads one extra float per row from each file. That first
                    // value is discarded by the i >= 0 test, so each row stores exactly count
                    // values.
                    for (var i = -1; i < nTestLonCount; i++)
                    {
                        var lat = latBinaryReader.ReadSingle();
                        var lon = lonBinaryReader.ReadSingle();
                        if (i >= 0)
                        {
                            // The 32-bit floats widen to double when stored. Each node pairs the
                            // values read at the same position from the two files.
                            dsLoadGrid[j, i] = new DLatAndLon
                            {
                                dLat = lat,
                                dLon = lon
                            };
                        }
                    }
                }

                // Closing each BinaryReader also closes its underlying file stream.
                latBinaryReader.Close();
                lonBinaryReader.Close();
            }
        }

        //*************************************Shapefiles*************************************
        private RelayCommand readShapeCommand;

        public ICommand ReadShapeCommand
        {
            get
            {
                if (readShapeCommand == null)
                {
                    readShapeCommand = new RelayCommand(
                        param =>
                        {
                            ReadShape();
                        },
                        param => true
                    );
                }

                return readShapeCommand;
            }
        }

        /// <summary>
        /// Set as one whole list at the end of ReadShape, so the view gets one notification per
        /// run.
        /// </summary>
        private List<AreaGeometry> areaGeometryList;

        public List<AreaGeometry> AreaGeometryList
        {
            get => areaGeometryList;
            set
            {
                areaGeometryList = value;
                NotifyOfPropertyChange("AreaGeometryList");
            }
        }

        /// <summary>
        /// This local list hides the field of the same name. Results build up here and are
        /// published only through the AreaGeometryList setter at the end.
        /// </summary>
        private void ReadShape()
        {
            var areaGeometryList = new List<AreaGeometry>();

            List<string> dirs = new List<string> {@"C:\Users\jdoe\Downloads\Epsg Polygon"};
            foreach (var dir in dirs)
            {
                if (Directory.Exists(dir))
                {
                    // Each file is handled in its own try block. An exception from loading,
                    // parsing the area code or building a geometry skips that file. The remaining
                    // files are still processed.
                    foreach (var file in Directory.EnumerateFiles(dir))
                    {
                        try
                        {
                            var areaGeoemtry = new AreaGeometry();
                            XDocument gmlDoc = XDocument.Load(file);
                            XNamespace gmlNS = "http://www.opengis.net/gml";
                            XElement rootElement = gmlDoc.Elements().FirstOrDefault();
                            // A file is read only when the root's first attribute has the local
                            // name "id". Otherwise the file adds nothing.
                            if (rootElement != null && (rootElement.FirstAttribute != null &&
                                                        rootElement.FirstAttribute.Name.LocalName == "id"))
                            {
                                // The area code comes from the id split on '-'. For example,
                                // "x-y-123" gives three parts and an AreaCode of 123. Any other
                                // number of parts leaves AreaCode at 0.
                                var nameArr = rootElement.FirstAttribute.Value.Split('-');
                                if (nameArr.Length == 3)
                                {
                                    areaGeoemtry.AreaCode = int.Parse(nameArr[2]);
                                }

                                // gmlDoc.Elements() returns the document's top-level elements,
                                // which is the root alone. So a polygon is converted only when the
                                // root element itself has the local name Polygon.
                                var elements = gmlDoc.Elements();
                                foreach (var element in elements)
                                {
                                    if (element.Name.LocalName == "Polygon")
                                    {
                                        // Starting with null makes AddElement's top-level call
                                        // place the rebuilt polygon in this variable rather than
                                        // adding it to a parent.
                                        var outElement = (XElement) null;
                                        AddElement(gmlNS, element, ref outElement);
                                        var writeDoc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"));
                                        writeDoc.Add(outElement);
                                        // The rebuilt element is saved to a memory stream as an
                                        // XML document, wrapped in SqlXml and parsed by
                                        // GeomFromGml. The spatial reference ID comes from a WGS84
                                        // constant.
                                        var ms = new MemoryStream();
                                        writeDoc.Save(ms);
                                        var xml = new SqlXml(ms);
                                        var geometry = SqlGeometry.GeomFromGml(xml, GeodeticConstants.WGS84Geo2DCrsCode);
                                        areaGeoemtry.GeometryList.Add(geometry);
                                    }
                                }
                            }

                            // An area is kept only if it got a non-zero code and at least one
                            // geometry, so a code of 0 acts as "not found".
                            if (areaGeoemtry.AreaCode != 0 && areaGeoemtry.GeometryList.Count > 0)
                            {
                                areaGeometryList.Add(areaGeoemtry);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            AreaGeometryList = areaGeometryList;
        }

        /// <summary>
        /// Copies an element tree into the GML namespace by local name, dropping all attributes. An
        /// element with children becomes a new element, filled in by recursion. It is either stored
        /// in outElement at the top level or added under it.
        /// </summary>
        private void AddElement(XNamespace gmlNS, XElement inElement, ref XElement outElement)
        {
            if (inElement.HasElements)
            {
                var newOutElement = new XElement(gmlNS + inElement.Name.LocalName);
                foreach (var childElement in inElement.Elements())
                {
                    AddElement(gmlNS, childElement, ref newOutElement);
                }

                if (outElement == null)
                    outElement = newOutElement;
                else
                    outElement.Add(newOutElement);
            }
            else
            {
                // A leaf is copied with its text value under the current parent. A leaf at the top
                // level, with no parent yet, produces nothing. For example, root → child → text
                // leaf becomes the same three levels in the new namespace.
                if (outElement != null)
                    outElement.Add(new XElement(gmlNS + inElement.Name.LocalName, inElement.Value));
            }
        }
    }

    /// <summary>
    /// One parsed area: the code taken from the file's id, plus the geometries built from its
    /// polygons. The constructor creates an empty list, so ReadShape can add without a null check.
    /// </summary>
    public class AreaGeometry
    {
        public AreaGeometry()
        {
            GeometryList = new List<SqlGeometry>();
        }

        public int AreaCode { get; set; }

        public List<SqlGeometry> GeometryList { get; set; }
    }

    /// <summary>
    /// One grid node, holding the two values read at the same row and column from the latitude and
    /// longitude files.
    /// </summary>
    public class DLatAndLon
    {
        public double dLat;
        public double dLon;
    }

    /// <summary>
    /// Describes a delimited input whose points are geographic 2D coordinates: their CRS, culture,
    /// unit and the two column positions. CrsId is read through SourceCrs, so accessing it while
    /// SourceCrs is null throws NullReferenceException.
    /// </summary>
    class Geographic2DFileConversionSource : IFileConversionSource
    {
        public int CrsId => SourceCrs.CrsCode;
        public IGeographic2DCrs SourceCrs { get; set; }
        public System.Globalization.CultureInfo Culture { get; set; }
        public Common.Units.Unit Unit { get; set; }
        public int LongitudeColumnIndex { get; set; }
        public int LatitudeColumnIndex { get; set; }
    }
}
