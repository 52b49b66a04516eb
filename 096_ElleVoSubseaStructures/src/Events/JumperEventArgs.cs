/*
 * Carries one Jumper as event data; the constructor rejects null, and operators convert implicitly
 * from Jumper and explicitly back to it.
 */
using System;
using ElleVo.SubseaStructures.Models;

namespace ElleVo.SubseaStructures.Events
{
	public class JumperEventArgs : EventArgs
	{
		public JumperEventArgs(Jumper jumper)
		{
			if (jumper == null)
				throw new ArgumentNullException();

			Jumper = jumper;
		}

		public Jumper Jumper { get; private set; }

		public static implicit operator JumperEventArgs(Jumper jumper)
		{
			return new JumperEventArgs(jumper);
		}

		public static explicit operator Jumper(JumperEventArgs e)
		{
			return e.Jumper;
		}
	}
}
