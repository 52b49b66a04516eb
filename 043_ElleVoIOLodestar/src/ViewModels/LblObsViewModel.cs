/*
 * Holds a single observation: a beacon address, a time of flight and a status text that starts
 * empty.
 */
namespace ElleVo.IO.Lodestar.ViewModels
{
    internal class LblObsViewModel
    {
    	public LblObsViewModel()
    	{
    		Status = string.Empty;
    	}

		public int BeaconAddress { get; set; }

		public double TimeOfFlight { get; set; }
		
		public string Status { get; set; }
	}
}
