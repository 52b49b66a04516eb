/*
 * Status page titled Status that lists Modbus master requests gathered from the master.
 */
using ElleVo.Common.ViewModel;
using System.Collections.Generic;

namespace ElleVo.IO.Modbus.ViewModels
{
    internal class MasterStatusPageViewModel : RealTimeUIViewModelBase
    {
        private ModbusMaster modbus;

        public MasterStatusPageViewModel(ModbusMaster modbus)
        {
            DisplayName = "Status";
            RequestHistory = new AddRangeObservableCollection<ModbusMaster.ModbusRequest>(50);
            this.modbus = modbus;
        }

        public AddRangeObservableCollection<ModbusMaster.ModbusRequest> RequestHistory { get; set; }

        protected override void UpdateData()
        {
            try
            {
                // Each update drains the requests recorded since the last call and adds them with
                // AddRangeReverse. A null or empty result adds nothing, and any exception is
                // discarded.
                IList<ModbusMaster.ModbusRequest> m = modbus.GetAndClearRequestHistory();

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
