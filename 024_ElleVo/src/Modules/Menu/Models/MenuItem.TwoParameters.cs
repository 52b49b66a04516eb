/*
 * The two-parameter form of MenuItem<T>: the action and predicate take two stored parameters, and
 * a lazily created DelegateResultCommand runs the action and reports its results. Both parameters
 * come from the constructor or from SetParameter. They are read again on every Execute and
 * CanExecute call.
 */
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.Modules.Menu.Models;
using System;
using System.Collections;
using System.Collections.Generic;

namespace ElleVo.Modules.Menu.Models
{
	public class MenuItem<T, T1> : StandardMenuItem
	{
		/// <summary>
		/// The default predicate ignores both parameters and always enables the item.
		/// </summary>
		private readonly Func<T, T1, bool> canExecute = (T e, T1 g) => true;

		private readonly Func<T, T1, IEnumerable<IResult>> execute;

		private T parameter;
		private T1 parameter1;

		private DelegateResultCommand command;

		public DelegateResultCommand Command
		{
			get
			{
				if (command == null)
				{
					// Built once; because the lambda defers to CanExecute, parameter changes show
					// up when the command is next queried.
					command = new DelegateResultCommand(Execute, () => CanExecute);
				}
				return command;
			}
		}

		/// <summary>
		/// Leaves execute null, so Execute yields an empty sequence and the parameters keep their
		/// default values.
		/// </summary>
		public MenuItem(string header) : base(header)
		{
		}

		public MenuItem(string header, Func<T, T1, IEnumerable<IResult>> execute, T parameter, T1 parameter1) : base(header)
		{
			this.execute = execute;
			this.parameter = parameter;
			this.parameter1 = parameter1;
		}

		public MenuItem(string header, Func<T, T1, IEnumerable<IResult>> execute, Func<T, T1, bool> canExecute,
			T parameter, T1 parameter1) : base(header)
		{
			this.execute = execute;
			this.canExecute = canExecute;
			this.parameter = parameter;
			this.parameter1 = parameter1;
		}

		public IEnumerable<IResult> Execute()
		{
			// A missing action gives an empty array rather than null.
			return execute == null ? new IResult[0] : execute(parameter, parameter1);
		}

		public void SetParameter(T parameter, T1 parameter1)
		{
			// Both values are replaced together, so the predicate and the action always receive a
			// matching pair.
			this.parameter = parameter;
			this.parameter1 = parameter1;
		}

		public override bool CanExecute
		{
			get
			{
				return canExecute(parameter, parameter1);
			}
		}
	}

}
