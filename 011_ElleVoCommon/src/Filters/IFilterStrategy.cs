/*
 * Filters a stream of double values one at a time. It has a settable Period, reports its strategy
 * type, and offers LastValue and Reset. Its settings can be written to an XElement and read back
 * from one.
 */
using System.Xml.Linq;

namespace ElleVo.Common.Filters
{
    public interface IFilterStrategy
    {
        int Period { get; set; }
        double Filter(double newValue);
        double LastValue();
        void Reset();
        FilterStrategyType FilterType { get; }
        XElement ToXElement(XName name);
        void FromXElement(XElement element);
    }
}
