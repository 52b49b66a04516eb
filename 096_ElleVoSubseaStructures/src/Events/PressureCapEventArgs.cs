/*
 * Holds one PressureCap for event handlers; passing null throws ArgumentNullException, including
 * through the implicit conversion from PressureCap, while the explicit cast reads the stored cap
 * back.
 */
using System;
using ElleVo.SubseaStructures.Models;

namespace ElleVo.SubseaStructures.Events
{
	public class PressureCapEventArgs : EventArgs
	{
		public PressureCapEventArgs(PressureCap pressureCap)
		{
			if (pressureCap == null)
				throw new ArgumentNullException();

			PressureCap = pressureCap;
		}

		public PressureCap PressureCap { get; private set; }

		public static implicit operator PressureCapEventArgs(PressureCap pressureCap)
		{
			return new PressureCapEventArgs(pressureCap);
		}

		public static explicit operator PressureCap(PressureCapEventArgs e)
		{
			return e.PressureCap;
		}
	}
}
