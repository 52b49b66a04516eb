/*
 * Presents a Modbus holding-register read sentence as a view model named for input data, swapping
 * in a new sentence only when an update carries that same type.
 */
using System.ComponentModel;
using ElleVo.IO.Modbus.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Modbus.ViewModels
{
    internal class ModbusInputDataViewModel : DataSentenceViewModel
    {
        public ModbusInputDataViewModel(ModbusHoldingRegisterReadDataSentence sentence) : base(sentence, null)
        {
        }

        [Category("Data")]
        [DisplayName("Name")]
        [Description("Name")]
        public override string Name { get => "Modbus Input Data"; }

        public override void Update(DataSentence dataSentence)
        {
            // Other sentence types are ignored, so the previous sentence stays.
            if (dataSentence is ModbusHoldingRegisterReadDataSentence sentence)
            {
                this.DataSentence = sentence;
            }
        }

        /// <summary>
        /// Null when the held sentence is another type.
        /// </summary>
        private ModbusHoldingRegisterReadDataSentence typedDataSentence => this.DataSentence as ModbusHoldingRegisterReadDataSentence;
    }
}
