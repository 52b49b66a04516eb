using System;

namespace ElleVo.Common.Charts.ViewModels
{
    /// <summary>
    /// One period of a price chart: its date and the opening, highest, lowest and closing values,
    /// with the volume traded.
    /// </summary>
    public class FinancialItem
    {
        public DateTime Date { get; set; }

        public double Open { get; set; }

        public double High { get; set; }

        public double Low { get; set; }

        public double Close { get; set; }

        public double Volume { get; set; }
    }
}
