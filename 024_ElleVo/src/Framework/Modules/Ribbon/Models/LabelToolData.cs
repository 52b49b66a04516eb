using ElleVo.Modules.Ribbon.Models;

namespace ElleVo.Framework.Modules.Ribbon.Models
{
	/// <summary>
	/// Adds nothing to ControlData; it exists as its own type for label tools.
	/// </summary>
	public class LabelToolData : ControlData
	{
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LabelToolData"/> class.
        /// </summary>
        public LabelToolData()
            :base()
		{

		}


		#endregion Constructors
	}
}
