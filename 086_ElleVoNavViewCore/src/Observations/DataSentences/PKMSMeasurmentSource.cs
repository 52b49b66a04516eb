using System.ComponentModel.DataAnnotations;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    /// <summary>
    /// The Display names are what the UI shows; the numbers follow from SubseaRawGps being 0.
    /// </summary>
    public enum PKMSMeasurmentSource
    {
        [Display(Name = "Subsea raw GPS position")]
        SubseaRawGps = 0,   // Raw position based only on subsea DGPS
        [Display(Name = "Subsea INS")]
        SubseaIns,          // Position as measured on Subsea INS
        [Display(Name = "Topside raw GPS+HiPAP")]
        TopsideRawGpsHiPap, // Raw position based on subsea DGPS + HiPAP
        [Display(Name = "Topside filtered GPS+HiPAP")]
        TopsideFilteredGpsHiPap, // Filtered position based on subsea DGPS + HiPAP
        [Display(Name = "Topside predicted")]
        TopsidePredicted    // Position predicted based on last valid measurement and INS velocity
    }
}
