namespace ElleVo.LaybackConnection.Models
{
    using System.Collections.Generic;
    using System.Xml.Linq;

    using ElleVo.Common.Units;
    using ElleVo.NavViewCore.Routes;

    /// <summary>
    /// How the layback of a local layback is given: one fixed value, or a table of laybacks by
    /// route station.
    /// </summary>
    public interface ILaybackValueModel
    {
        LaybackValueModelType Type { get; }

        /// <summary>
        /// The layback at the route station.
        /// </summary>
        Length GetLayback(Length station);

        /// <summary>
        /// The laybacks as station/layback pairs, each holding from its station on.
        /// </summary>
        IList<StationLayback> StationLaybacks { get; }

        /// <summary>
        /// The station ranges with the layback at each end.
        /// </summary>
        IList<LaybackSegment> GetLaybackSegments();

        XElement ToXElement(XName name);
    }
}
