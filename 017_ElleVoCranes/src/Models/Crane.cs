using ElleVo.BigTextView.Models;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Media.Media3D;
using System.Windows.Media;
using ElleVo.Geodetics.Extensions;
using System.Windows;

namespace ElleVo.Cranes.Models
{
    /// <summary>
    /// Crane class
    /// </summary>
    internal class Crane : IUniqueName, IConfigChanged
    {
        /// <summary>
        /// Default color for a new crane.
        /// </summary>
        private static Color DefaultColor = Colors.Orange;

        /// <summary>
        /// Default name for a new crane.
        /// </summary>
        private static string DefaultCraneName = "Crane";

        private BodyStateDataSource craneBodyDataSource;
        private GuidanceBody craneGuidanceBody;

        private Angle pitch;
        private Angle roll;
        private Angle heading;
        private Lazy<Angle> lazyGridHeading;

        public Crane(Guid id)
        {
            this.Id = id;
            this.Name = DefaultCraneName;

            this.BodyVisual = new BodyVisual();
            this.ApplyHostAttitude = true;

            this.GuidanceObject = new GuidanceObject(this);

            //Create guidance body.
            craneGuidanceBody = new GuidanceBody(UniqueName.CreateForNamespace(this.Id, "CraneGuidance", "Crane"));
            // The guidance body is a child of this crane's guidance object so it is published
            // together with it.
            this.GuidanceObject.AddChild(this.craneGuidanceBody);

            this.DataSource = DataSourceFactory.Create(this);

            //Create state body but don't track in any way.
            craneBodyDataSource = new BodyStateDataSource(UniqueName.CreateForNamespace(this.Id, "CraneBodyState", "Crane"), 5);
            // The body state source is a child of the crane's data source; it receives position,
            // elevation, heading and pitch/roll in UpdateCranePosition.
            this.DataSource.AddChild(this.craneBodyDataSource);

            //Boom.
            this.CraneBoom = new CraneBoom(GuidUtility.Create(id, "CraneBoom"));
            // The boom publishes through its own data source, hung under the crane's.
            this.DataSource.AddChild(this.CraneBoom.DataSource);

            //Text.
            this.TextItem = new CraneText(this);

            // All position and angle state starts invalid until the first complete CraneData
            // arrives.
            this.RotationPointPosition = (LazyGeographic2D)Geographic2D.Invalid;
            this.Elevation = Length.Invalid;

            //Angles.
            this.Heading = Angle.Invalid;
            this.pitch = Angle.Invalid;
            this.roll = Angle.Invalid;
            this.BoomAngle = Angle.Invalid;
            this.SlewAngle = Angle.Invalid;
        }

        public XElement ToXElement(XName name)
        {
            XElement element = new XElement(name,
                    new XAttribute("Version", "1.0"),
                    new XAttribute("Id", this.Id),
                    new XElement("Name", this.Name),
                    new XElement("Description", this.Description),
                    new XElement("ApplyHostAttitude", this.ApplyHostAttitude),
                    this.CraneBoom.ToXElement("CraneBoom"));
            element.Add(this.BodyVisual.ToXElement("BodyVisual"));
            return element;
        }

        public void FromXElement(XElement element)
        {
            this.Name = element.GetElementValue<string>("Name", DefaultCraneName);
            this.Description = element.GetElementValue<string>("Description", string.Empty);

            var buoyVisualElement = element.Element("BodyVisual");
            // The existing visual is replaced only when the element is present; otherwise the
            // current one is kept.
            if (buoyVisualElement != null) this.BodyVisual = new BodyVisual(buoyVisualElement);

            this.ApplyHostAttitude = element.GetElementValue<bool>("ApplyHostAttitude", true);

            //Boom.
            this.CraneBoom.FromXElement(element.Element("CraneBoom"));

        }

        public void ApplyNetworkConfiguration(XElement element)
        {
            this.FromXElement(element);
        }

        public Guid Id { get; protected set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public CraneBoom CraneBoom { get; private set; }

        public BodyVisual BodyVisual { get; private set; }

        public DataSource DataSource { get; private set; }

        public GuidanceObject GuidanceObject { get; private set; }

        public TextItem TextItem { get; private set; }

        public CraneData LastCraneData { get; private set; }

        public LazyGeographic2D RotationPointPosition { get; private set; }

        public Length Elevation { get; private set; }

        public Angle Heading
        {
            get { return heading; }
            protected set
            {
                heading = value;
                // Grid heading depends on both heading and position, so it is recomputed lazily
                // once per heading assignment, using the position current when it is first read.
                lazyGridHeading = new Lazy<Angle>(() =>
                {
                    return Geodesy.Instance.Working.TrueToGridHeading(heading, RotationPointPosition.Geographic2D);
                });
            }
        }

        public Angle GridHeading
        {
            get { return lazyGridHeading.Value; }
        }

        public Angle Pitch
        {
            get { return pitch; }
            protected set
            {
                if (value == this.pitch) return;

                 this.pitch = value;
            }
        }

        public Angle Roll
        {
            get { return roll; }
            protected set
            {
                if (value == this.roll) return;

                this.roll = value;
            }
        }

        public Angle BoomAngle { get; protected set; }

        public Angle SlewAngle { get; protected set; }


        /// <summary>
        /// Gets or sets whether the host provided attitude should be applied to the crane.
        /// </summary>
        public bool ApplyHostAttitude { get; set; }

        /// <summary>
        /// Event fired when the configuration for the object has changed.
        /// </summary>
        public event EventHandler<EventArgs> ConfigChanged;

        /// <summary>
        /// Raise the ConfigChanged event.
        /// </summary>
        public void NotifyConfigChanged()
        {
            var configChanged = this.ConfigChanged;
            if (configChanged == null) return;

            // Raised on the UI dispatcher without waiting, so the caller is not blocked; handler
            // exceptions are swallowed.
            System.Windows.Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
            {
                try
                {
                    configChanged(this, EventArgs.Empty);
                }
                catch
                {
                }
            });
        }

        public event EventHandler<EventArgs> StateChanged;

        /// <summary>
        /// Raise the StateChanged event.
        /// </summary>
        public void NotifyStateChanged()
        {
            var stateChanged = this.StateChanged;
            if (stateChanged == null) return;

            // Raised synchronously on the calling thread; handler exceptions are swallowed so one
            // failing listener cannot stop the update.
            try
            {
                stateChanged(this, EventArgs.Empty);
            }
            catch
            {
            }
        }

        public void UpdateCranePosition(TimeSpan systemTime, CraneData data)
        {
            //Sanity check data req. for minimal operation.
            if (data.SlewAngle.IsInvalid || data.BoomAngle.IsInvalid || data.Geographic2D.IsInvalid || data.Heading.IsInvalid) return;

            this.RotationPointPosition = (LazyGeographic2D)data.Geographic2D;
            // A missing elevation is taken as zero so the boom and sheave heights can still be
            // computed.
            this.Elevation = data.Elevation.IsInvalid ? Length.FromElevation(0.0) : data.Elevation;
            this.BoomAngle = data.BoomAngle;
            this.SlewAngle = data.SlewAngle;

            // Roll and pitch are applied only when enabled and valid; otherwise they count as zero
            // and the crane is taken as level.
            Angle roll = this.ApplyHostAttitude && data.Roll.IsValid ? data.Roll : Angle.Empty;
            Angle pitch = this.ApplyHostAttitude && data.Pitch.IsValid ? data.Pitch : Angle.Empty;
            Matrix3D m1 = Matrix3DHelpers.GetPRHMatrix(roll, pitch, data.Heading);//RPH
            Matrix3D m2 = Matrix3DHelpers.GetPRHMatrix(Angle.Empty, Angle.Empty, data.SlewAngle);//0 0 S
            // Slew is applied first, then the body attitude, so heading here is the slewed
            // superstructure heading, not the hull heading.
            Matrix3D m3 = m2 * m1;//XYZ order in usage when multiplied onto vectors.//Combined matrix for slew then rotate about crane rot. point.
            this.Heading = m3.Heading();
            this.Pitch = m3.Pitch();
            this.Roll = m3.Roll();

            if (this.RotationPointPosition.Geographic2D.IsValid)
                this.craneBodyDataSource.PublishObservation(new Geographic2DObservation(systemTime, this.RotationPointPosition.Geographic2D));

            if (this.Elevation.IsValid)
                this.craneBodyDataSource.PublishObservation(new ElevationObservation(systemTime, this.Elevation));

            if (this.Heading.IsValid)
                this.craneBodyDataSource.PublishObservation(new HeadingObservation(systemTime, this.Heading));


            if (this.Pitch.IsValid && this.Roll.IsValid)
                this.craneBodyDataSource.PublishObservation(new PitchRollObservation(systemTime, this.Pitch, this.Roll));

            //Guidance body update.
            this.craneGuidanceBody.Geographic2D = (LazyGeographic2D)this.RotationPointPosition.Geographic2D;
            this.craneGuidanceBody.Elevation = this.Elevation;
            this.craneGuidanceBody.Heading = this.Heading;
            this.craneGuidanceBody.Pitch = this.Pitch;
            this.craneGuidanceBody.Roll = this.Roll;
            this.craneGuidanceBody.NotifyUpdated();

            // Boom angle enters as pitch; m5 applies it before slew and attitude, giving the
            // boom's own orientation.
            Matrix3D m4 = Matrix3DHelpers.GetPRHMatrix(Angle.Empty, data.BoomAngle, Angle.Empty);//0 B 0 - Pitch not defined but are angles from horizontal if so.
            Matrix3D m5 = m4 * m3;//XYZ order in usage when multiplied onto vectors.//3DOF Slew and Pitchover combined matrix.

            //Calculate the crane boom position.
            Vector3D m3Pos = new Vector3D(data.Geographic2D.Lon.DecimalDegrees, data.Geographic2D.Lat.DecimalDegrees, this.Elevation.Metres);
            // Converts metre offsets to degree offsets at this latitude and elevation.
            Matrix3D leverArm = Geodesy.Instance.Working.LeverArmApproximation(data.Geographic2D.Lat, this.Elevation);

            //The boom has its own translational offset. Need to take into account when booming and slew rates otherwise offset will very.
            //This is FIXED at installation so in the boom body frame this should not be altered.
            //Gimbal lock!  y and z axis are meaningfully exchanged when pitch is 90 but applying the two offsets is fine.
            Vector3D m2OffsetPos = new Vector3D(this.CraneBoom.BoomPivotPointOffset.X.Metres, this.CraneBoom.BoomPivotPointOffset.Y.Metres, this.CraneBoom.BoomPivotPointOffset.Z.Metres);
            // Pivot offset turned by slew and attitude only; boom angle does not move the pivot.
            Vector3D m2OffsetPosRot = m2OffsetPos * m3;//Rotated and 0 heading so just XYZ, rotation about rotation pt.
            Vector3D m5PosLA = m3Pos + m2OffsetPosRot * leverArm;
            // Geographic2D takes latitude first, hence Y before X; the CRS is carried over from
            // the rotation point.
            Geographic2D m5Pos = new Geographic2D(m5PosLA.Y, m5PosLA.X, RotationPointPosition.Geographic2D.CrsCode);
            Length m5Elev = Length.FromMetres(m5PosLA.Z);

            CraneBoomData chd = new CraneBoomData
            {
                Geographic2D = m5Pos,
                Elevation = m5Elev,
                Heading = m5.Heading(),
                Pitch = m5.Pitch(),
                Roll = m5.Roll()
            };
            this.CraneBoom.UpdatePosition(systemTime, chd);

            foreach (var sheave in this.CraneBoom.CraneSheaves)
            {
                //Lever arm offset to the pivot, then rotate about rot. pt. and angles.
                Vector3D m7m2Offset = new Vector3D(sheave.SheaveRefPointOffsets.X.Metres, sheave.SheaveRefPointOffsets.Y.Metres, sheave.SheaveRefPointOffsets.Z.Metres);
                // Sheave offset turned by boom angle, slew and attitude, placing it along the boom
                // from the pivot.
                Vector3D m7m2OffsetRot = m7m2Offset * m5;

                //So does the crp offset for rendering.
                Vector3D crpOffset = new Vector3D(data.CrpOffset.X.Metres, data.CrpOffset.Y.Metres, data.CrpOffset.Z.Metres);
                Vector3D crpOffsetBoomRot = m2OffsetPos * m2;

                //Rotate all these vector by the boom about Crane pt.
                Vector3D m7m2OffsetRotBoom = m7m2Offset * (m4 * m2);
                Vector3D m7m2OffsetRotBoomRot = crpOffset + crpOffsetBoomRot + m7m2OffsetRotBoom;

                //The pivot Offsets must result in correct translation, with angles of sheave assembled from both boom and slew angles.
                //But use the slew angle for slight improvement only.

                Vector3D m7m5Pos = m5PosLA + m7m2OffsetRot * leverArm;
                Geographic2D m7pos = new Geographic2D(m7m5Pos.Y, m7m5Pos.X, RotationPointPosition.Geographic2D.CrsCode);
                Length m7elev = Length.FromMetres(m7m5Pos.Z);
                // Horizontal distance from the rotation point to the sheave through the pivot;
                // vertical parts are ignored.
                Length m7radius = Length.FromMetres((m2OffsetPosRot + m7m2OffsetRot).HorizontalLength());

                //For the rotate position so these need to be rotated off the altered rotation point.
                var sheaveData = new CraneSheaveData
                {
                    Geographic2D = m7pos,
                    Elevation = m7elev,
                    Radius = m7radius,
                    CrpOffset = new Engineering3D(Length.FromMetres(m7m2OffsetRotBoomRot.X), Length.FromMetres(m7m2OffsetRotBoomRot.Y), Length.FromMetres(m7m2OffsetRotBoomRot.Z)),
                    CraneHookData = data.CraneHookData.FirstOrDefault(i => i.HookId == sheave.CraneHook.Id)
                };
                sheave.UpdatePosition(systemTime, sheaveData);
            }

            // Stored only after a complete update, so LastCraneData is always the last data that
            // passed the check.
            this.LastCraneData = data;
            this.NotifyStateChanged();
        }

        public void SetCraneSheaves(IList<CraneSheave> craneSheaves)
        {
            this.CraneBoom.SetCraneSheaves(craneSheaves);
        }
    }
}
