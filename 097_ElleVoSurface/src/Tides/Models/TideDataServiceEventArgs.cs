/*
 * Event data that carries an IDataService; the constructor rejects null, and the private setter
 * fixes the value once it is built.
 */
using System;

namespace ElleVo.Surface.Tides.Models 
{
	public class TideDataServiceEventArgs : EventArgs
	{
		#region [ Initialization ]

		public TideDataServiceEventArgs(IDataService dataService) 
		{
			if (dataService == null)
			{
				throw new ArgumentNullException();
			}

			DataService = dataService;
		}

		#endregion

		#region [ Properties ]

		public IDataService DataService { get; private set; }
		#endregion
	}
}
