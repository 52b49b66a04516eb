/*
 * Adapts an EPSG CoordinateOperation to the Transformation base. Forward and Reverse delegate to
 * the operation, then tag the result with the target or source system's code. The operation code
 * is added to the saved XML so that the operation can be rebuilt later.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;

namespace ElleVo.Geodetics.Models
{
    /// <summary>
    /// A transformation carried out by an EPSG coordinate operation. Source and Target follow the
    /// catalogue direction of the operation, so Forward runs the operation forward.
    /// </summary>
    public class EpsgTransformation : Transformation
    {
        public EpsgTransformation(CrsDescription source, CrsDescription target, CoordinateOperation forwardOperation)
            : base(source, target)
        {
            // A null operation is rejected here, so Description, Forward, Reverse and ToXElement
            // can use it without checks.
            ForwardOperation = forwardOperation ?? throw new ArgumentNullException(nameof(forwardOperation));
        }

        public CoordinateOperation ForwardOperation { get; }

        public override string Description => $"{ForwardOperation.coord_op_name} ({ForwardOperation.coord_op_code})";

        public override Coordinate Forward(Coordinate coordinate)
        {
            var result = ForwardOperation.Forward(coordinate);
            // The result is retagged with the Target code, so callers see it as belonging to
            // Target whatever code the operation set.
            result.CrsCode = Target.CrsCode;
            return result;
        }

        public override Coordinate Reverse(Coordinate coordinate)
        {
            var result = ForwardOperation.Reverse(coordinate);
            result.CrsCode = Source.CrsCode;
            return result;
        }

        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            // GeodesyModel's CreateTransformation reads this Operation attribute and passes it to
            // CoordinateOperation.Create to rebuild the same operation.
            element.Add(new XAttribute("Operation", ForwardOperation.coord_op_code));
            return element;
        }
    }
}
