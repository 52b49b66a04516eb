/*
 * Builds guidance calculations in two ways. From a pair of guidance objects, it picks the
 * calculation class by the runtime types of source and target. From a saved XML element, it picks
 * the class by the Type attribute and then lets the new object load the rest. Both throw
 * ArgumentOutOfRangeException for pairs or type names they do not handle. Calculations built from
 * objects get a fresh Guid, while loaded ones keep the stored Id.
 */
using System;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.DTM;
using ElleVo.NavViewCore.Guidance;
using GuidancePoint = ElleVo.Guidance.Models.GuidancePoint;

namespace ElleVo.Guidance.Calculations
{
    public static class GuidanceCalculationFactory
    {
        #region Methods

        public static GuidanceCalculation Create(IGuidanceObject from, IGuidanceObject to)
        {
            // Cases are checked in order, and the first one whose type and when-clause both match
            // wins.
            switch (to)
            {
                case IGuidancePoint guidancePointTo when from is IGuidancePoint guidancePointFrom:
                {
                    return PointToPointGuidance.Create(Guid.NewGuid(), guidancePointFrom, guidancePointTo);
                }

                case IGuidanceRoute guidanceRouteTo when from is IGuidancePoint guidancePointFrom:
                {
                    return PointToRouteGuidance.Create(Guid.NewGuid(), guidancePointFrom, guidanceRouteTo);
                }

                // The two 3D-line cases use concrete classes, not interfaces: GuidancePoint here
                // is the Models type aliased above.
                case Guidance3DLine guidance3DLineTo when from is GuidancePoint guidancePoint:
                {
                    return Point3DToLine3DGuidance.Create(Guid.NewGuid(), guidancePoint, guidance3DLineTo);
                }

                case Guidance3DLine guidance3DLineTo when from is Guidance3DLine guidance3DLineFrom:
                {
                    return Line3DToLine3DGuidance.Create(Guid.NewGuid(), guidance3DLineFrom, guidance3DLineTo);
                }

                // The DTM target itself is not passed on; only the source point is used. A source
                // that is not a point breaks out of the switch and reaches the throw.
                case IGuidanceDtm _:
                {
                    if (from is IGuidancePoint guidancePointFrom)
                    {
                        return DtmClearanceGuidance.Create(Guid.NewGuid(), guidancePointFrom);
                    }

                    break;
                }
            }

            // Any unmatched pair ends here, including a null source or a null target.
            throw new ArgumentOutOfRangeException();
        }

        public static GuidanceCalculation Create(XElement element)
        {
            GuidanceCalculation guidanceCalculation = null;

            // A missing Type yields null and hits the default case. A missing Id makes the Guid
            // cast throw ArgumentNullException.
            string type = (string) element.Attribute("Type");
            Guid id = (Guid) element.Attribute("Id");

            switch (type)
            {
                case "PointToPointGuidance":
                // The short names load as the same classes as the full names above them.
                case "PtoPGuidance":
                    guidanceCalculation = new PointToPointGuidance(id);
                    break;
                case "PointToRouteGuidance":
                case "PtoRGuidance":
                    guidanceCalculation = new PointToRouteGuidance(id);
                    break;
                case "Point3DToLine3DGuidance":
                    guidanceCalculation = new Point3DToLine3DGuidance(id);
                    break;
                case "Line3DToLine3DGuidance":
                    guidanceCalculation = new Line3DToLine3DGuidance(id);
                    break;
                case "DtmClearanceGuidance":
                {
                    // The IDtmService comes from the Caliburn.Micro IoC container, so the
                    // container must be configured before this type is loaded.
                    guidanceCalculation = new DtmClearanceGuidance(id, IoC.Get<IDtmService>());
                    break;
                }
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // The constructor sets only the id; the rest of the state is read from the element
            // here.
            guidanceCalculation.FromXElement(element);
            return guidanceCalculation;
        }

        #endregion
    }
}
