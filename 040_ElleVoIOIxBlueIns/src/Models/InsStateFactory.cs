/*
 * Builds an InsState only when the runtime type is exactly IxBlueIns. Subclasses throw
 * NotImplementedException, and a null argument fails at GetType.
 */
using System;
using ElleVo.IO.IxBlueIns.DataSentences;

namespace ElleVo.IO.IxBlueIns.Models {
	/// <summary>
	/// Test implementation
	/// </summary>
	public static class InsStateFactory {
		public static InsState CreateState( IxBlueIns ins ) {
			if( ins.GetType() == typeof( IxBlueIns ) ) {
				return new InsState( ins );
			}

			throw new NotImplementedException( "No Ins State for provided type" );
		}
	}
}
