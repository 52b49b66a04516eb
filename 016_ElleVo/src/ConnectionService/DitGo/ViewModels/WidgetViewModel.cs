/*
 * Tool pane that shows a DitGo's live calculation state as display strings and offers a command to
 * mark a cable body. StateChanged events are marshalled to the dispatcher captured at
 * construction, where DoUpdate formats each value. Property setters notify only when a value
 * actually changes. The subscription starts in OnInitialize and ends only when the pane closes.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using ElleVo.Common.Commands;
using ElleVo.Common.Extensions;
using ElleVo.Common.Time;
using ElleVo.ConnectionService.DitGo.Events;
using ElleVo.ConnectionService.DitGo.Models;
using ElleVo.Framework;
using ElleVo.Framework.Services;

namespace ElleVo.ConnectionService.DitGo.ViewModels
{
	internal class WidgetViewModel : Tool
	{
		private readonly DitGo ditGo;
		private readonly Dispatcher dispatcher;

		private string nextCableBody;
		private string cableCount;
		private string cableSpeed;
		private string distanceTo;
		private string timeTo;
		private string timeOf;
		private DelegateCommand markCableBodyCommand;


		/// <summary>
		/// Combined with the DitGo Id, this gives each DitGo its own stable layout id.
		/// </summary>
		public static readonly string ToolName = "WidgetViewModel";
		
		public WidgetViewModel(DitGo ditGo)
			: base(ToolExtensions.CreateLayoutItemId(ditGo.Id, ToolName))
		{
			// The pane must be constructed on the UI thread for updates marshalled to this
			// dispatcher to reach the bound view.
			dispatcher = Dispatcher.CurrentDispatcher;
			this.ditGo = ditGo;
			DisplayName = ditGo.Name;
		}

		public override PaneLocation PreferredLocation => PaneLocation.Bottom;

		protected override void OnInitialize()
		{
			ditGo.StateChanged += OnStateChanged;

			base.OnInitialize();
		}

		protected override void OnDeactivate(bool close)
		{
			if (close)
			{
				ditGo.StateChanged -= OnStateChanged;
			}

			base.OnDeactivate(close);
		}

		private void OnStateChanged(object sender, CalculationStateEventArgs e)
		{
			// Non-blocking, so the thread raising the state change is not held up by UI work.
			dispatcher.InvokeWithoutBlocking(() => DoUpdate(e.CalculationState));
		}

		private void DoUpdate(CalculationState calculationState)
		{
			// A null state leaves the previously shown values in place.
			if (calculationState == null)
			{
				return;
			}

			// If no cable body is configured at that index, the pane shows "--".
			var cableBody = ditGo.Config.GetCableBody(calculationState.NextCableBodyIndex);

			NextCableBody = cableBody?.DisplayName ?? "--";
			CableCount = calculationState.CurrentCableCount.ToDistanceString();
			CableSpeed = calculationState.CurrentCableSpeed.ToSpeedDisplayString();
			DistanceTo = calculationState.DistanceTo.ToDistanceString();
			TimeTo = calculationState.TimeTo.ToAgeString();
			TimeOf = calculationState.TimeOf.ToDateTimeUserString();
			// The mark availability is refreshed only on state updates, so a change in between is
			// not seen until the next state arrives.
			CanMarkCableBody = ditGo.CanMarkCableBody;
		}

		public string NextCableBody
		{
			get => nextCableBody;
			set
			{
				// Skipping equal values avoids redundant notifications when repeated states format
				// to the same text.
				if (nextCableBody == value) return; 
				nextCableBody = value; 
				NotifyOfPropertyChange(nameof(NextCableBody));
			}
		}

		public string CableCount
		{
			get => cableCount;
			set
			{
				if (cableCount == value) return; 
				cableCount = value; 
				NotifyOfPropertyChange(nameof(CableCount));
			}
		}

		public string CableSpeed
		{
			get => cableSpeed;
			set
			{
				if (cableSpeed == value) return; 
				cableSpeed = value; 
				NotifyOfPropertyChange(nameof(CableSpeed));
			}
		}

		public string DistanceTo
		{
			get => distanceTo;
			set
			{
				if (distanceTo == value) return; 
				distanceTo = value; 
				NotifyOfPropertyChange(nameof(DistanceTo));
			}
		}

		public string TimeTo
		{
			get => timeTo;
			set
			{
				if (timeTo == value) return; 
				timeTo = value; 
				NotifyOfPropertyChange(nameof(TimeTo));
			}
		}

		public string TimeOf
		{
			get => timeOf;
			set
			{
				if (timeOf == value) return; 
				timeOf = value; 
				NotifyOfPropertyChange(nameof(TimeOf));
			}
		}


		/// <summary>
		/// Created on first use; its CanExecute reads CanMarkCableBody each time it is queried.
		/// </summary>
		public DelegateCommand MarkCableBodyCommand => markCableBodyCommand ?? (markCableBodyCommand = new DelegateCommand(ditGo.MarkCableBody, () => CanMarkCableBody));

		private bool canMarkCableBody;
		public bool CanMarkCableBody
		{
			get => canMarkCableBody;
			set
			{
				if (canMarkCableBody == value) return;
				canMarkCableBody = value;
				// Raising CanExecuteChanged makes a bound button enable or disable; this also
				// creates the command if the view has not yet requested it.
				MarkCableBodyCommand.RaiseCanExecuteChanged();
				NotifyOfPropertyChange(nameof(CanMarkCableBody));
			}
		}
	}
}
