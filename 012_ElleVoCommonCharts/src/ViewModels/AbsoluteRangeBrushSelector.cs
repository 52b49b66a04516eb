/*
 * Picks a brush for a value from a list of threshold bands, where each band covers values from its
 * threshold up to the next band's threshold. Both GetBrush overloads take the last band, in list
 * order, whose threshold the value reaches, so the list has to run in ascending threshold order.
 * Both fall back to red for NaN, invalid or unmatched input. FromXElement rebuilds the list from
 * XML and keeps a read-only zero band at the head.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using System.Xml.Linq;

namespace ElleVo.Common.Charts.ViewModels
{
    public class AbsoluteRangeBrushSelector : IBrushSelector, IXSerializable
    {
        public AbsoluteRangeBrushSelector()
        {
            RangeBrushes = new ObservableCollection<RangeBrush>();

            // With these defaults, 15 matches the bands at 0 and 10 and the later one, yellow,
            // wins; 25 gives red.
            AddBrush(new RangeBrush(true){ThreshHold = Length.FromDistance(0), Brush = Brushes.ForestGreen});
            AddBrush(new RangeBrush(false){ThreshHold = Length.FromDistance(10), Brush = Brushes.Yellow});
            AddBrush(new RangeBrush(false){ThreshHold = Length.FromDistance(20), Brush = Brushes.Red});
        }

        public ObservableCollection<RangeBrush> RangeBrushes { get; set; }

        public void AddBrush(RangeBrush newBrush)
        {
            RangeBrushes.Add(newBrush);
        }

        public void RemoveBrush(RangeBrush brushToRemove)
        {
            RangeBrushes.Remove(brushToRemove);
        }

        public void ClearBrushes()
        {
            RangeBrushes.Clear();
        }

        public Brush GetBrush(double value)
        {
            if (double.IsNaN(value)) return Brushes.Red;
            // A negative value reaches no band and ends up red, because this overload does not
            // take the absolute value.
            var match = RangeBrushes.LastOrDefault(r => value >= r.ThreshHoldValue);
            return match != null ? match.Brush : Brushes.Red;
        }

        public Brush GetBrush(Length value)
        {
            if (value.IsInvalid) return Brushes.Red;
            try
            {
                // Uses the absolute value, so -15 is treated as 15; Last throws when nothing
                // matches, and the catch turns that into red.
                return RangeBrushes.Last(r => value.Absolute() >= r.ThreshHold).Brush;
            }
            catch
            {
				return Brushes.Red;
			}
        }

        public XElement ToXElement(XName name)
        {

            var e = new XElement(name);

            foreach (var item in this.RangeBrushes)
            {
                e.Add(item.ToXElement("RangeBrush"));
            }
            return e;
        }

        public void FromXElement(XElement element)
        {
            ClearBrushes();

            foreach (var child in element.Elements("RangeBrush"))
            {
                RangeBrushes.Add(new RangeBrush(child));
            }

            if (RangeBrushes.Where(s => s.IsReadOnly).Count() == 0)
            {
                // Inserted at index 0 so the zero band stays first, ahead of every band read from
                // XML.
                RangeBrushes.Insert(0,new RangeBrush(true) { ThreshHold = Length.FromDistance(0), Brush = Brushes.ForestGreen });
            }
        }
    }
}
