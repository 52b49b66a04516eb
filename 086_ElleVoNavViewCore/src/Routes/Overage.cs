/*
 * Models an overage, a detour put into a straight route segment at StartStation so that the path
 * takes up an extra Loss of length, and builds the intersection-point nodes that lay it out.
 * Calculate fixes every bend at 90 degrees and derives Radius from Loss. CalculateWithRadius keeps
 * the set Radius and solves the shared deflection angle from Loss by Newton iteration. Both store
 * their lengths, angle, IsValid, FailureMessage and OverageIPs in properties and raise
 * OverageCalculated whether they succeed or fail. Half style bends out to one side and back, while
 * Full style also crosses to the opposite side before returning; ToXElement and FromXElement
 * round-trip the settings.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.ViewModel;
using ElleVo.Geodetics.Extensions;
using System.Xml.Linq;
using ElleVo.Common.Units;
using NetTopologySuite.Geometries;

namespace ElleVo.NavViewCore.Routes
{
    public class Overage : BindableObject, IUniqueName, IConfigChanged, IXSerializable
    {
        /// <summary>
        /// Read once, when the type is first initialised, from the localized resources, and used as
        /// the Name of each new overage.
        /// </summary>
        private static string DefaultName = LocalizedResources.Strings.Overage;
        private Length radius;

        /// <summary>
        /// The defaults give a right-side Half overage with a Loss of 50, starting at station 0,
        /// with a 1 metre minimum bend radius. Radius stays 0 until a calculation or the caller
        /// sets it.
        /// </summary>
        public Overage()
        {
            Id = Guid.NewGuid();
            Name = DefaultName;
            StartStation = Length.FromDistance(0.0);
            MaximumStraightLength = Length.FromDistance(0.0);
            MinimumBendRadius = Length.FromMetres(1);
            StraightLength = Length.FromDistance(0.0);
            Loss = Length.FromDistance(50.0);
            Radius = Length.FromDistance(0.0);
            ManualRadius = false;
            OverageSide = OverageSide.Right;
            OverageStyle = OverageStyle.Half;
            FailureMessage = string.Empty;
        }

        /// <summary>
        /// Copies the configuration inputs and the Id, so the copy has the same identity as its
        /// source. LineScaleFactor, the calculated lengths and angle, OverageIPs and FailureMessage
        /// are not copied and keep their defaults, which leaves FailureMessage null here.
        /// </summary>
        public Overage(Overage other)
        {
            Name = other.Name;
            Description = other.Description;
            OverageStyle = other.OverageStyle;
            OverageSide = other.OverageSide;
            StartStation = other.StartStation;
            StraightLength = other.StraightLength;
            MaximumStraightLength = other.MaximumStraightLength;
            MinimumBendRadius = other.MinimumBendRadius;
            Loss = other.Loss;
            Radius = other.Radius;
            ManualRadius = other.ManualRadius;
            Id = other.Id;
        }

        /// <summary>
        /// Every value comes from the XML, and properties that FromXElement does not read, such as
        /// FailureMessage and MaximumStraightLength, keep their defaults.
        /// </summary>
        public Overage(XElement element)
        {
            FromXElement(element);
        }

        /// <summary>
        /// Writes identity, names, style, side and ManualRadius as attributes and the four Length
        /// values as child elements, in the shape FromXElement reads back. StraightLength and the
        /// calculated results are not written, so a reload needs a fresh calculation.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            var element = new XElement(name, new XAttribute("Id", Id));
            element.AddStringAttribute("Name", Name);
            element.AddStringAttribute("Description", Description);
            element.Add(new XAttribute("OverageStyle", OverageStyle));
            element.Add(new XAttribute("OverageSide", OverageSide));
            element.Add(StartStation.ToXElement("StartStation"));
            element.Add(MinimumBendRadius.ToXElement("MinimumBendRadius"));
            element.Add(Loss.ToXElement("Loss"));
            element.Add(Radius.ToXElement("Radius"));
            element.Add(new XAttribute("ManualRadius", ManualRadius));
            return element;
        }

        public void FromXElement(XElement element)
        {
            // The explicit Guid conversion of XAttribute throws when the Id attribute is absent,
            // so an element without one cannot be loaded.
            Id = (Guid)element.Attribute("Id");
            Name = (string)element.Attribute("Name") ?? string.Empty;
            Description = (string)element.Attribute("Description") ?? string.Empty;
            // A missing OverageStyle attribute falls back to Full, whereas a newly constructed
            // overage starts as Half.
            OverageStyle = element.GetAttributeValue("OverageStyle", OverageStyle.Full);
            OverageSide = element.GetAttributeValue("OverageSide", OverageSide.Right);
            ManualRadius = element.GetAttributeValue("ManualRadius", false);
            StartStation = new Length(element.Element("StartStation"));
            Loss = new Length(element.Element("Loss"));
            MinimumBendRadius = new Length(element.Element("MinimumBendRadius"));
            Radius = new Length(element.Element("Radius"));
        }


        /// <summary>
        /// These are the bounds for the angle solved by CalculateWithRadius: a result outside 15 to
        /// 90 degrees is rejected.
        /// </summary>
        public static Angle MaxDeflection => Angle.FromDegrees(90);
        public static Angle MinDeflection => Angle.FromDegrees(15);
        public Guid Id { get; private set; }
        public string Name { get; set; }
        public string Description { get; set; }
     
        public bool ManualRadius { get; set; }



        public Length MinimumBendRadius { get; set; }
        public OverageStyle OverageStyle { get; set; }
        public OverageSide OverageSide { get; set; }
        public Length StartStation { get; set; }
        /// <summary>
        /// Each calculation sets this from its argument, and Calculate uses it to convert Loss to
        /// grid before deriving Radius.
        /// </summary>
        public double LineScaleFactor { get; set; }
        /// <summary>
        /// This is the extra path length the overage must absorb. Calculate compares it as given
        /// against the true-length MaxLoss, then converts it to grid for the radius.
        /// </summary>
        public Length Loss { get; set; }

      /// <summary>
      /// Calculate writes this, and CalculateWithRadius reads it as its input.
      /// </summary>
      public Length Radius { get => radius; set => radius = value; }

      public event EventHandler<EventArgs> ConfigChanged;

        /// <summary>
        /// Copies the delegate before invoking it, so a handler removed meanwhile cannot cause a
        /// null call. Exceptions thrown by handlers are swallowed so that a failing subscriber does
        /// not abort the caller.
        /// </summary>
        public void NotifyConfigChanged()
        {
            var eh = ConfigChanged;
            if (null != eh) { try { eh(this, EventArgs.Empty); } catch { /*we don't care*/ } }
        }


        private bool isValid;
        private Length maximumStraightLength;
        private Length maxLoss;
        private Length straightLength;
        private Length curveLength;
        private Angle deflectionAngle;
        private Length maxDeflectionRadius;
        private Length minDeflectionRadius;
        /// <summary>
        /// These setters raise property-change notifications so that bound views refresh after each
        /// calculation; the MaxDeflectionRadius and MinDeflectionRadius setters below do not.
        /// </summary>
        public bool IsValid { get => isValid; private set { isValid = value; NotifyOfPropertyChange(); } }
        /// <summary>
        /// This is the room from StartStation to the end of the segment, recomputed by both
        /// calculations, and the overage's footprint along the line has to fit inside it.
        /// </summary>
        public Length MaximumStraightLength { get => maximumStraightLength; private set { maximumStraightLength = value; NotifyOfPropertyChange(); } }
        public Length MaxLoss { get => maxLoss; private set { maxLoss = value; NotifyOfPropertyChange(); } }
        public Length StraightLength { get => straightLength; private set { straightLength = value; NotifyOfPropertyChange(); } }
        public Length CurveLength { get => curveLength; private set { curveLength = value; NotifyOfPropertyChange(); } }
        public Angle DeflectionAngle { get => deflectionAngle; private set { deflectionAngle = value; NotifyOfPropertyChange(); } }
        public Length MaxDeflectionRadius { get => maxDeflectionRadius; private set { maxDeflectionRadius = value; } }
        public string FailureMessage { get; private set; }


        public Length MinDeflectionRadius { get => minDeflectionRadius; private set { minDeflectionRadius = value; } }
        public Length MaxDeflectionLoss { get; private set; }

        public Length MinDeflectionLoss { get; private set; }

        public Length ResidualValue { get; private set; }

        /// <summary>
        /// Intersection points of the last calculation, in order along the line. A failed Calculate
        /// sets this to null.
        /// </summary>
        public IList<Node> OverageIPs { get; private set; }
        public Node NodeBeforeOverage { get; private set; } 
        public Node NodeAfterOverage { get; private set; } 


        /// <summary>
        /// Lays out a 90-degree overage whose radius makes the detour's extra length equal Loss. It
        /// stores the scale factor, measures the room to the segment end, caps Loss by what that
        /// room allows, derives Radius, checks it against MinimumBendRadius, then builds the nodes.
        /// Any failure becomes IsValid false, a FailureMessage, null OverageIPs and a null return.
        /// </summary>
        public IList<Node> Calculate(LineSegment segmentWeAreOn, double lineScaleFactor)
        {
            try
            {
                LineScaleFactor = lineScaleFactor;
                // Example: a segment ending at station 500 with StartStation 400 leaves 100 of
                // room.
                MaximumStraightLength = segmentWeAreOn.StationAtEnd - StartStation;
                var MaximumStraightLengthTrue = MaximumStraightLength.ToTrue(lineScaleFactor);

                //get the maximum allowable loss for this segment
                if (OverageStyle == OverageStyle.Half)
                {
                    // With 90-degree bends a Half overage spans 4R of line and travels 2πR of arc,
                    // so Loss = (2π-4)R = span·(π-2)/2. Filling 100 of room allows about 57.08.
                    MaxLoss = MaximumStraightLengthTrue.Multiply(Math.PI - 2).Divide(2.0);
                }
                else
                {
                    // A Full overage spans 6R and travels 3πR+2R, so Loss = (3π-4)R =
                    // span·(3π-4)/6, and 100 of room allows about 90.41.
                    MaxLoss = MaximumStraightLengthTrue.Multiply(3 * Math.PI - 4).Divide(6.0);

                }

                //check that the loss is not greater than the maximum allowed loss for this overage
                if (Loss > MaxLoss)
                {
                    // When StartStation lies past the segment end, MaxLoss is negative, so this
                    // message is reported even for a positive Loss.
                    throw new Exception("Loss was greater than maximum allowed loss. Cannot Calculate");
                }

                if (Loss <=Length.FromDistance(0.0))
                {
                    throw new Exception("Selected amount must be greater than zero.");
                }

                // Calculate always uses right-angle bends; only CalculateWithRadius varies the
                // angle.
                DeflectionAngle = Angle.FromDegrees(90);

               
                if (OverageStyle == OverageStyle.Half)
                { 

                    //convert to grid for radius, the user only enters the distance along the grid
                    Radius = Loss.ToGrid(LineScaleFactor).Divide(2 * Math.PI - 4);
                    // Example: a Loss of 50 at scale factor 1 gives R = 50/2.2832 ≈ 21.90. A
                    // radius below MinimumBendRadius rejects the overage rather than tightening
                    // the bends.
                    if (Radius < MinimumBendRadius)
                        throw new Exception ("Radius is smaller than minimum bend radius");


                    // At R ≈ 21.90 the footprint is 4R ≈ 87.6 and the arc 2πR ≈ 137.6, which
                    // differ by the 50 of loss.
                    StraightLength = Radius.Multiply(4);   
                    CurveLength = Radius.Multiply(2*Math.PI);

                    OverageIPs = GetHalfCurveNodes(OverageSide, segmentWeAreOn, StartStation, Radius, Name);
                   
                }
                else
                {

                    //convert to grid for radius, the user only enters the distance along the grid
                    Radius = Loss.ToGrid(LineScaleFactor).Divide(3 * Math.PI - 4);
                    // Example: a Loss of 50 gives R = 50/5.4248 ≈ 9.22.
                    if (Radius < MinimumBendRadius)
                        throw new Exception("Radius is smaller than minimum bend radius");

                    // The footprint is 6R ≈ 55.3 and the path 3πR+2R ≈ 105.3, again 50 apart. The
                    // 2R is the straight part of the 4R leg that crosses the line, after R of
                    // tangent is taken off each end.
                    StraightLength = Radius.Multiply(6);
                    CurveLength = Radius.Multiply(3 * Math.PI)+Radius.Multiply(2);

                    OverageIPs = GetFullCurveNodes(OverageSide, segmentWeAreOn, StartStation, Radius, Name);

                }

                // Set only once every check has passed and the nodes exist.
                IsValid = true;

                NotifyOverageCalculated();

                return OverageIPs;

            }
            catch (Exception ex)
            {
                // Radius and any lengths assigned before the failing step are kept, so only
                // IsValid tells whether they belong to a complete layout.
                IsValid = false;
                FailureMessage = ex.Message;
                OverageIPs = null;
                NotifyOverageCalculated();
                return null;
            }
        }

        /// <summary>
        /// Places four IPs for a 90-degree Half overage, each as a distance along the segment and
        /// an offset across it. IP1 sits on the line R past StartStation, since the tangent at a
        /// 90-degree bend is R·tan 45° = R. IP2 and IP3 lie 2R off the line, 2R apart, and IP4
        /// returns to the line at 3R. Every node carries the same radius and the overage name plus
        /// its 1-based index.
        /// </summary>
        private static List<Node> GetHalfCurveNodes(OverageSide side, LineSegment segment, Length lineStartStation, Length radius, string name)
        {
            var deflectionNodes = new List<Node>();

            // Turns the absolute start station into a distance from this segment's start, which is
            // the form passed to CreatePointOnLine.
            var estimatedStationAtIP1 = (lineStartStation - segment.StationAtStart);
            

            var ip2 = segment.CreatePointOnLine(estimatedStationAtIP1+radius, Length.FromDistance(0.0));
            deflectionNodes.Add(new Node { Radius = radius, Geographic2D = ip2.ToGeographic2D(), Name = name + " " + 1 });

            
            // Left uses negative offsets and Right positive ones.
            if (side == OverageSide.Left)
            {
                ip2 = segment.CreatePointOnLine(estimatedStationAtIP1 + radius, radius.Multiply(-2));
                deflectionNodes.Add(new Node { Radius = radius, Geographic2D = ip2.ToGeographic2D(), Name = name + " " + 2 });


                ip2 = segment.CreatePointOnLine(estimatedStationAtIP1 + radius.Multiply(3), radius.Multiply(-2));
                deflectionNodes.Add(new Node { Radius = radius, Geographic2D = ip2.ToGeographic2D(), Name = name + " " + 3 });

            }
            else
            {
                ip2 = segment.CreatePointOnLine(estimatedStationAtIP1 + radius, radius.Multiply(2));
                deflectionNodes.Add(new Node { Radius = radius, Geographic2D = ip2.ToGeographic2D(), Name = name + " " + 2 });

                ip2 = segment.CreatePointOnLine(estimatedStationAtIP1 + radius.Multiply(3), radius.Multiply(2));
                deflectionNodes.Add(new Node { Radius = radius, Geographic2D = ip2.ToGeographic2D(), Name = name + " " + 3 });
            }

            ip2 = segment.CreatePointOnLine(estimatedStationAtIP1 + radius.Multiply(3),Length.FromDistance(0.0));
            deflectionNodes.Add(new Node { Radius = radius, Geographic2D = ip2.ToGeographic2D(), Name = name + " " + 4 });

            return deflectionNodes;
        }

        /// <summary>
        /// Places six IPs for a 90-degree Full overage. The path goes out to 2R on the chosen side
        /// between R and 3R, across to 2R on the other side between 3R and 5R, and back onto the
        /// line at 5R. With the final R of tangent, that makes the 6R footprint Calculate reports.
        /// </summary>
        private static List<Node> GetFullCurveNodes(OverageSide side, LineSegment segment, Length lineStartStation, Length radius, string name)
        {
            var deflectionNodes = new List<Node>();

            var estimatedStationAtIP1 = (lineStartStation - segment.StationAtStart);

   
            //first deflection node
            var ip2 = segment.CreatePointOnLine(estimatedStationAtIP1 + radius, Length.FromDistance(0.0));
            deflectionNodes.Add(new Node() { Radius = radius, Geographic2D = ip2.ToGeographic2D(), Name = name + " 1" });

            if (side == OverageSide.Left)
            {
                ip2 = segment.CreatePointOnLine(estimatedStationAtIP1 + radius, radius.Multiply(-2));
                deflectionNodes.Add(new Node {Radius = radius, Geographic2D = ip2.ToGeographic2D(), Name = name + " 2"});


                ip2 = segment.CreatePointOnLine(estimatedStationAtIP1 + radius.Multiply(3), radius.Multiply(-2));
                deflectionNodes.Add(new Node {Radius = radius, Geographic2D = ip2.ToGeographic2D(), Name = name + " 3"});


                // The crossing leg keeps IP3's station and moves to the far side, 4R away.
                ip2 = segment.CreatePointOnLine(estimatedStationAtIP1 + radius.Multiply(3), radius.Multiply(2));
                deflectionNodes.Add(new Node {Radius = radius, Geographic2D = ip2.ToGeographic2D(), Name = name + " 4"});


                ip2 = segment.CreatePointOnLine(estimatedStationAtIP1 + radius.Multiply(5), radius.Multiply(2));
                deflectionNodes.Add(new Node {Radius = radius, Geographic2D = ip2.ToGeographic2D(), Name = name + " 5"});

            }
            else
            {
                ip2 = segment.CreatePointOnLine(estimatedStationAtIP1 + radius, radius.Multiply(2));
                deflectionNodes.Add(new Node {Radius = radius, Geographic2D = ip2.ToGeographic2D(), Name = name + " 2"});

                ip2 = segment.CreatePointOnLine(estimatedStationAtIP1 + radius.Multiply(3), radius.Multiply(2));
                deflectionNodes.Add(new Node {Radius = radius, Geographic2D = ip2.ToGeographic2D(), Name = name + " 3"});


                ip2 = segment.CreatePointOnLine(estimatedStationAtIP1 + radius.Multiply(3), radius.Multiply(-2));
                deflectionNodes.Add(new Node {Radius = radius, Geographic2D = ip2.ToGeographic2D(), Name = name + " 4"});



                ip2 = segment.CreatePointOnLine(estimatedStationAtIP1 + radius.Multiply(5), radius.Multiply(-2));
                deflectionNodes.Add(new Node {Radius = radius, Geographic2D = ip2.ToGeographic2D(), Name = name + " 5"});
            }
            //Last deflection node
            ip2 = segment.CreatePointOnLine(estimatedStationAtIP1 + radius.Multiply(5), Length.FromDistance(0.0));
            deflectionNodes.Add(new Node{Radius=radius, Geographic2D = ip2.ToGeographic2D(), Name = name + " 6"});


            return deflectionNodes;
        }


        /// <summary>
        /// Keeps the caller's Radius, finds the deflection at which the detour absorbs Loss, checks
        /// that angle against MinDeflection and MaxDeflection, and checks the footprint against the
        /// room on the segment. On failure it returns an empty list and leaves OverageIPs as the
        /// previous calculation set it.
        /// </summary>
        public IList<Node> CalculateWithRadius(LineSegment segmentWeAreOn, double lineScaleFactor)
        {
            try
            { 
                LineScaleFactor = lineScaleFactor;
                MaximumStraightLength = segmentWeAreOn.StationAtEnd - StartStation;

                DeflectionAngle = GetDeflectionAngle(Loss.ToGrid(lineScaleFactor), Radius, OverageStyle);
                // The Newton solver yields NaN when its derivative reaches zero or the iteration
                // blows up, and this turns that into a failure message.
                if (double.IsNaN(DeflectionAngle.Radians))
                    throw new Exception("Deflection angle could not be calculated");

                //check that the deflection angle is within acceptable limits
                if (DeflectionAngle > MaxDeflection)
                    throw new Exception("Calculated deflection angle exceeds maximum allowed value");
                // The angles are compared as Angle values, so 15 degrees itself is accepted.
                if (DeflectionAngle < MinDeflection)
                    throw new Exception("Calculated deflection angle is smaller than minimum allowed value");


                // Example: R 21.90 with a loss of 50 solves to about 90 degrees, giving a curve of
                // about 137.6.
                CurveLength = GetCurveLength(Radius, DeflectionAngle, OverageStyle);

                StraightLength = StraightLineLength(Radius, DeflectionAngle, OverageStyle);
                // The footprint from that example, about 87.6, must not exceed
                // MaximumStraightLength.
                if (StraightLength > MaximumStraightLength)
                    throw new Exception("Straight length exceeds the length available on this segment");
                OverageIPs = GetCurveNodes(OverageSide, segmentWeAreOn, StartStation, Radius, DeflectionAngle, Name,
                    OverageStyle);


                IsValid = true;

                NotifyOverageCalculated();

                return OverageIPs;
            }
            catch (Exception ex)
            {
                IsValid = false;
                FailureMessage = ex.Message;

                NotifyOverageCalculated();

                return new List<Node>();
            }
        }



        /// <summary>
        /// Gets the Curve Length based on the radius, deflection angle, and style.
        /// This Curve Length can then be used to calculate Straight Length.
        /// </summary>
        /// <param name="radius"></param>
        /// <param name="deflection"></param>
        /// <param name="style"></param>
        /// <returns></returns>
        public static Length GetCurveLength(Length radius, Angle deflection, OverageStyle style)
        {

            //4def_ = R x 4 x def_
            if (style == OverageStyle.Half)
            {
                // Four arcs each turn through def. At 90 degrees this is 4R·π/2 = 2πR, matching
                // Calculate.
                return radius.Multiply(deflection.Radians * 4);
            }

            //6.Def_.R+2R.tan(def_/2) = R x 6 x def_ + 2 x R x tan(def_/2)
            return radius.Multiply(deflection.Radians * 6) + radius.Multiply(2 * Math.Tan(deflection.Radians / 2));
        }



        /// <summary>
        /// Gets the straight length based on the radius, deflection angle, and style.
        /// </summary>
        /// <param name="radius"></param>
        /// <param name="deflection"></param>
        /// <param name="style"></param>
        /// <returns></returns>
        public static Length StraightLineLength(Length radius, Angle deflection, OverageStyle style)
        {
            //(4 + 4cos(def_)).R.tan(def_/2) = R . tan(def_/2) . (4 + 4cos(def_))
            //(α1 + α2).R.tan(def_/2) =  R . tan(def_/2) . (6 + 6cos(def_) + 2cos(def_))
            var subTangent = SubTangent(radius, deflection);

            // The Half footprint is 4T(1+cos def). At 90 degrees T = R and cos is 0, giving 4R. At
            // 60 degrees T ≈ 0.577R, giving about 3.46R.
            if (style == OverageStyle.Half)
            {
                return subTangent.Multiply(4 * (1 + Math.Cos(deflection.Radians)));
            }

            // This simplifies to 6T + 8T·cos def, which is 6R at 90 degrees.
            return subTangent.Multiply(6 * (1 + Math.Cos(deflection.Radians))) + subTangent.Multiply(2*Math.Cos(deflection.Radians));
        }

        /// <summary>
        /// Gets the subTangent
        ///No Formulas shown - this is internal
        /// </summary>
        /// <param name="radius"></param>
        /// <param name="deflection"></param>
        /// <returns></returns>
        public static Length SubTangent(Length radius, Angle deflection)
        {
            // sub tangent
            //  R.tan(def_/2)
            return radius.Multiply(Math.Tan(deflection.Radians / 2));
        }

        /// <summary>
        /// Gets the deflection angle from an estimated value to give a close guess
        /// to the given radius and loss value
        /// </summary>
        /// <param name="totalLoss"></param>
        /// <param name="radius"></param>
        /// <param name="style"></param>
        /// <returns></returns>
        public static Angle GetDeflectionAngle(Length totalLoss, Length radius, OverageStyle style)
        {
            // Any style other than Full is solved as Half.
            return style == OverageStyle.Full
                ? GetDeflectionAngleFullCurve(totalLoss, radius)
                : GetDeflectionAngleHalfCurve(totalLoss, radius);
        }


        /// <summary>
        /// Applies Newton's method to F_fullCurve, which is path minus footprint minus loss, with
        /// F_def_fc as its derivative.
        /// </summary>
        public static Angle GetDeflectionAngleFullCurve(Length totalLoss, Length radius)
        {
            //see calc note for odd math!

            //45 degrees is a good guess to start with.
            //guessing the ending deflection isnt going to be a problem.
            //its is a certain value and it should return in a couple of
            //iterations.  No reason to loop over more than 10 times.

            var deflection_estimate = Angle.FromDegrees(45);
            var def = deflection_estimate.Radians;

            // Lengths enter as metres and the angle as radians, so the functions work on plain
            // doubles.
            var l = totalLoss.Metres;
            var r = radius.Metres;

            //setup the loop
            var delta = 10.0;
            var max = 10;
            var cnt = 0;

            var done = false;
            while (done == false)
            {
                var temp = F_def_fc(r, def);
                var org = F_fullCurve(r, def, l);
                // Newton step: def moves by F/F', so a zero derivative makes delta infinite or
                // NaN.
                delta = 1/temp*org;
                def -= delta;
                cnt++;
                // The counter is tested with > after it is incremented, so up to 11 steps run. The
                // last step is still applied when the limit ends the loop, so the returned angle
                // may not have met the 0.00001-radian tolerance.
                if (cnt > max || Math.Abs(delta) <= 0.00001)
                {
                    done = true;
                }
            }

            return Angle.FromRadians(def);
        }


        /// <summary>
        /// Uses the same Newton scheme as the Full version, on F_halfCurve and F_def_hc. Example: R
        /// 21.90 with a loss of 50 converges near 90 degrees, where 4R(π/2 − 1) ≈ 50.
        /// </summary>
        public static Angle GetDeflectionAngleHalfCurve(Length totalLoss, Length radius)
        {
            //see calc note for odd math!

            //45 degrees is a good guess to start with.
            //guessing the ending deflection isnt going to be a problem.
            //its is a certain value and it should return in a couple of
            //iterations.  No reason to loop over more than 10 times.

            var deflection_estimate = Angle.FromDegrees(45);
            var def = deflection_estimate.Radians;

            var l = totalLoss.Metres;
            var r = radius.Metres;

            //setup the loop
            var delta = 10.0;
            var max = 10;
            var cnt = 0;

            var done = false;
            while (done == false)
            {
                var temp = F_def_hc(r, def);
                var org = F_halfCurve(r, def, l);
                delta = 1 / temp * org;
                def -= delta;
                cnt++;
                if (cnt > max || Math.Abs(delta) <= 0.00001)
                {
                    done = true;
                }
            }

            return Angle.FromRadians(def);

        }


        /// <summary>
        /// Written out with T = R·tan(def/2), this is 6R·def + 2T − (6T + 8T·cos def) − loss, and
        /// its root is the wanted angle.
        /// </summary>
        private static double F_fullCurve(double radius, double def, double loss)
        {
            return -8 * Math.Tan(def / 2) * radius * Math.Cos(def) 
                      - 4 * Math.Tan(def / 2) * radius 
                      + 6 * def * radius 
                      - loss;
        }

        /// <summary>
        /// This is the derivative of F_fullCurve with respect to def, using d/d(def) of tan(def/2)
        /// = sec²(def/2)/2.
        /// </summary>
        private static double F_def_fc(double radius, double def)
        {
            return  8 * Math.Tan(def / 2) * Math.Sin(def) * radius 
                       - 4 * Math.Pow(1/Math.Cos(def/2),2) * Math.Cos(def) * radius 
                       - 2 * Math.Pow(1/Math.Cos(def/2),2) * radius 
                       + 6 * radius;
        }

        /// <summary>
        /// The Half arc 4R·def minus the footprint 4T(1+cos def) minus loss; it is zero at the
        /// solved angle.
        /// </summary>
        private static double F_halfCurve(double radius, double def, double loss)
        {
            return 4*(def -Math.Tan(def / 2) * (Math.Cos(def) + 1) )* radius - loss;
        }

        /// <summary>
        /// This is the derivative of F_halfCurve with respect to def, used as the Newton
        /// denominator.
        /// </summary>
        private static double F_def_hc(double radius, double def)
        {
            return 4* (Math.Tan(def / 2) * Math.Sin(def) 
                       - Math.Pow(1 / Math.Cos(def / 2), 2) * (Math.Cos(def) + 1)/2 
                       + 1) * radius;
        }



   
        /// <summary>
        /// Step 2 is to calculate and add the overage to the nav line.
        /// The user can decide to do certain things with the overage
        /// the first part of this is to be able to calculate an allocate 
        /// the station values to the IPs.
        /// </summary>
        ///Returns the overage IP nodes


        static List<Node> GetHalfCurveNodes(OverageSide side, LineSegment segment, Length lineStartStation, Length radius, Angle deflectionAngle, string name)
        {
            var deflectionNodes = new List<Node>();

            var estimatedStationAtIP1 = (lineStartStation - segment.StationAtStart);
            // T is the tangent at each bend, so each leg between IPs is 2T long. A leg turned by
            // def advances 2T·cos def along the line (2x) and 2T·sin def across it (y).
            var subTangent = radius.Multiply(Math.Tan(deflectionAngle.Radians / 2));
            var x = subTangent.Multiply(Math.Cos(deflectionAngle.Radians));
            var y = subTangent.Multiply(2 * Math.Sin(deflectionAngle.Radians));

            var ip2 = segment.CreatePointOnLine(estimatedStationAtIP1 + subTangent, Length.FromDistance(0.0));
            deflectionNodes.Add(new Node { Radius = radius, Geographic2D = ip2.ToGeographic2D(), Name = name + " " + 1 });

            // Left takes negative offsets and Right positive ones.
            var yMultiplier = side == OverageSide.Left ? -1.0 : 1.0;
            ip2 = segment.CreatePointOnLine(estimatedStationAtIP1 + subTangent + x.Multiply(2.0), y.Multiply(yMultiplier));
            deflectionNodes.Add(new Node { Radius = radius, Geographic2D = ip2.ToGeographic2D(), Name = name + " " + 2 });


            // IP3 lies 2T further along at the same offset, so this leg runs parallel to the line.
            ip2 = segment.CreatePointOnLine(estimatedStationAtIP1 + subTangent.Multiply(3.0) + x.Multiply(2.0), y.Multiply(yMultiplier));
            deflectionNodes.Add(new Node { Radius = radius, Geographic2D = ip2.ToGeographic2D(), Name = name + " " + 3 });

            // Back on the line here, and adding the closing tangent T gives a footprint of 4T+4x,
            // the value StraightLineLength returns.
            ip2 = segment.CreatePointOnLine(estimatedStationAtIP1 + subTangent.Multiply(3.0) + x.Multiply(4.0), Length.FromDistance(0.0));
            deflectionNodes.Add(new Node { Radius = radius, Geographic2D = ip2.ToGeographic2D(), Name = name + " " + 4 });

          return deflectionNodes;
        }

        /// <summary>
        /// Any style other than Full gets the Half layout.
        /// </summary>
        private static List<Node> GetCurveNodes(OverageSide side, LineSegment segment, Length lineStartStation, Length radius, Angle deflectionAngle, string name, OverageStyle style)
        {

            if (style == OverageStyle.Full)
            {
                return GetFullCurveNodes(side, segment, lineStartStation, radius, deflectionAngle, name);
            }
            else
            {
                return GetHalfCurveNodes(side, segment, lineStartStation, radius, deflectionAngle, name);
            }

        }

        /// <summary>
        /// Uses the same leg geometry as the Half layout up to IP3. The path then crosses to the
        /// mirrored offset, runs 2T parallel to the line, and returns at IP6, for a footprint of
        /// 6T+8x that matches StraightLineLength.
        /// </summary>
        private static List<Node> GetFullCurveNodes(OverageSide side, LineSegment segment, Length lineStartStation, Length radius, Angle deflectionAngle, string name)
        {
            var deflectionNodes = new List<Node>();

            var estimatedStationAtIP1 = (lineStartStation - segment.StationAtStart);
            var subTangent = radius.Multiply(Math.Tan(deflectionAngle.Radians / 2));
            var x = subTangent.Multiply(Math.Cos(deflectionAngle.Radians));
            var y = subTangent.Multiply(2 *  Math.Sin(deflectionAngle.Radians) );

            //first deflection node
            var ip2 = segment.CreatePointOnLine(estimatedStationAtIP1 + subTangent, Length.FromDistance(0.0));
            deflectionNodes.Add(new Node() { Radius = radius, Geographic2D = ip2.ToGeographic2D(), Name = name + " 1" });

            var yMultiplier = side == OverageSide.Left ? -1.0 : 1.0;
            ip2 = segment.CreatePointOnLine(estimatedStationAtIP1 + subTangent + x.Multiply(2.0), y.Multiply(yMultiplier));
            deflectionNodes.Add(new Node { Radius = radius, Geographic2D = ip2.ToGeographic2D(), Name = name + " 2" });


            ip2 = segment.CreatePointOnLine(estimatedStationAtIP1 + subTangent.Multiply(3.0) + x.Multiply(2.0), y.Multiply(yMultiplier));
            deflectionNodes.Add(new Node { Radius = radius, Geographic2D = ip2.ToGeographic2D(), Name = name + " 3" });


            // The crossing leg spans 4x along the line and 2y across it, which is 4T long, and it
            // flips the offset sign.
            ip2 = segment.CreatePointOnLine(estimatedStationAtIP1 + subTangent.Multiply(3.0) + x.Multiply(6.0), y.Multiply(-yMultiplier));
            deflectionNodes.Add(new Node { Radius = radius, Geographic2D = ip2.ToGeographic2D(), Name = name + " 4" });


            ip2 = segment.CreatePointOnLine(estimatedStationAtIP1 + subTangent.Multiply(5.0) + x.Multiply(6.0), y.Multiply(-yMultiplier));
            deflectionNodes.Add(new Node { Radius = radius, Geographic2D = ip2.ToGeographic2D(), Name = name + " 5" });

            ip2 = segment.CreatePointOnLine(estimatedStationAtIP1 + subTangent.Multiply(5.0) + x.Multiply(8.0), Length.FromDistance(0.0));
            deflectionNodes.Add(new Node { Radius = radius, Geographic2D = ip2.ToGeographic2D(), Name = name + " 6" });

            return deflectionNodes;
        }

    void OnRouteChanged(object sender, EventArgs e)
        {
            
        }

        public event EventHandler<EventArgs> OverageCalculated;

        /// <summary>
        /// Raised at the end of both calculations whether they succeed or fail, so listeners must
        /// read IsValid and FailureMessage. Handler errors are ignored, as in NotifyConfigChanged.
        /// </summary>
        public void NotifyOverageCalculated()
        {
            var eh = OverageCalculated;
            if (null != eh) { try { eh(this, EventArgs.Empty); } catch { /* not our problem */ } }
        }
    }
}
