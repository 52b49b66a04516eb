/*
 * A menu item whose action takes one parameter and returns Caliburn.Micro results, wrapped in a
 * lazily created DelegateResultCommand. The parameter is given at construction or later through
 * SetParameter. Execute and CanExecute read the field at call time, so the command always uses the
 * value set last.
 */
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.Modules.Menu.Models;
using System;
using System.Collections;
using System.Collections.Generic;

namespace ElleVo.Modules.Menu.Models
{
	public class MenuItem<T> : StandardMenuItem
	{
		/// <summary>
		/// When no predicate is supplied the item is always enabled, whatever the parameter.
		/// </summary>
		private readonly Func<T, bool> canExecute = (T e) => true;

		private readonly Func<T, IEnumerable<IResult>> execute;

		private T parameter;

		private DelegateResultCommand command;

		public DelegateResultCommand Command
		{
			get
			{
				if (command == null)
				{
					// Built once; the lambda defers to CanExecute, so later SetParameter calls
					// affect the enabled state the next time it is queried.
					command = new DelegateResultCommand(Execute, () => CanExecute);
				}
				return command;
			}
		}

		public MenuItem(string header) : base(header)
		{
		}

		/// <summary>
		/// The parameter is given later through SetParameter.
		/// </summary>
		public MenuItem(string header, Func<T, IEnumerable<IResult>> execute) : this(header, execute, default(T))
		{
		}

		public MenuItem(string header, Func<T, IEnumerable<IResult>> execute, T parameter) : base(header)
		{
			this.execute = execute;
			this.parameter = parameter;
		}

		public MenuItem(string header, Func<T, IEnumerable<IResult>> execute, Func<T, bool> canExecute, T parameter) : base(header)
		{
			this.execute = execute;
			this.canExecute = canExecute;
			this.parameter = parameter;
		}

		public IEnumerable<IResult> Execute()
		{
			// A missing action yields an empty array rather than null, so callers can still
			// enumerate the result.
			return execute == null ? new IResult[0] : execute(parameter);
		}

		public void SetParameter(T parameter)
		{
			// Raises no property-change notification; the new value only matters at the next
			// Execute or CanExecute call.
			this.parameter = parameter;
		}

		public override bool CanExecute
		{
			get
			{
				return canExecute(parameter);
			}
		}
	}

}
