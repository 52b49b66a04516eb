/*
 * Status page titled Status that lists Modbus requests gathered from the device.
 */
using ElleVo.Common.ViewModel;
using ElleVo.IO.Modbus.Models;
using System.Collections.Generic;

namespace ElleVo.IO.Modbus.ViewModels
{
    internal class StatusPageViewModel : RealTimeUIViewModelBase
    {
        private Modbus modbus;

        public StatusPageViewModel(Modbus modbus)
        {
            DisplayName = "Status";
            RequestHistory = new AddRangeObservableCollection<Modbus.ModbusRequest>(50);
            this.modbus = modbus;
        }

        public AddRangeObservableCollection<Modbus.ModbusRequest> RequestHistory { get; set; }

        protected override void UpdateData()
        {
            try
            {
                // Each update drains the requests recorded since the last call and adds them with
                // AddRangeReverse. A null or empty result adds nothing, and exceptions are
                // swallowed, so a failed update passes silently.
                IList<Modbus.ModbusRequest> m = modbus.GetAndClearRequestHistory();

                if (m != null && m.Count > 0)
                {
                    RequestHistory.AddRangeReverse(m);
                }
            }
            catch
            {
            }
        }
    }
}
