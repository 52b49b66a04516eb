/*
 * Built once for each received block of holding registers, either from a store event or from a
 * start address and its register values, and it decodes at once. Each configured read whose
 * starting register lies in the block and whose registers all fit gets its slice. The slice is
 * turned into bytes using the configured word order and published at this sentence's time.
 */
using Modbus.Data;

using ElleVo.Common.Extensions;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.IO.Modbus.Models
{
    /// <summary>
    /// Decodes one block of holding registers and feeds each configured read that fits inside it.
    /// </summary>
    internal class ModbusHoldingRegisterReadDataSentence : DataSentence
    {
        private readonly ModbusHoldingRegisterReadStrategy holdingRegistersRead;
        private readonly ModbusEndianWordOrder wordOrder;

        public ModbusHoldingRegisterReadDataSentence(TimeSpan systemTime, DataStoreEventArgs data,
            ModbusEndianWordOrder wordOrder, ModbusHoldingRegisterReadStrategy holdingRegistersRead) : base(systemTime)
        {
            // Both fields are set before Decode, because decoding reads them.
            SystemTime = systemTime;
            this.wordOrder = wordOrder;
            this.holdingRegistersRead = holdingRegistersRead;
            Decode(data);
        }

        public ModbusHoldingRegisterReadDataSentence(TimeSpan systemTime, ushort startAddress,
            IReadOnlyCollection<ushort> values,
            ModbusEndianWordOrder wordOrder, ModbusHoldingRegisterReadStrategy holdingRegistersRead) : base(systemTime)
        {
            SystemTime = systemTime;
            this.wordOrder = wordOrder;
            this.holdingRegistersRead = holdingRegistersRead;
            Decode(startAddress, values);
        }

        public override DataSentenceViewModel ViewModel => new ViewModels.ModbusInputDataViewModel(this);

        private void Decode(DataStoreEventArgs e)
        {
            // Only the register-value case of the union (option B) is decoded. Any other event
            // data produces a sentence that feeds no read.
            if (e.Data != null && e.Data.Option == global::Modbus.Utility.DiscriminatedUnionOption.B && e.Data.B != null)
            {
                Decode(e.StartAddress, e.Data.B);
            }
        }

        private void Decode(ushort startAddress, IReadOnlyCollection<ushort> data)
        {
            if (data == null)
            {
                return;
            }

            // The filter also admits a read starting at startAddress + Count, one register past
            // the block. The size check below then skips it.
            List<ModbusHoldingRegisterRead> ihrs = holdingRegistersRead.Registers
                .Where(s => s.StartingRegister >= startAddress && s.StartingRegister <= startAddress + data.Count)
                .OrderBy(s => s.StartingRegister)
                .ToList();

            if (ihrs.Any())
            {
                foreach (ModbusHoldingRegisterRead ihr in ihrs)
                {
                    // Example: startAddress 100 with 10 values and a read at 104 of 4 registers
                    // gives s = 4 and n = 4. Since 10 >= 8, values 4 to 7 are used. A read at 108
                    // of 4 would need 12 values, so it is skipped.
                    int s = ihr.StartingRegister - startAddress;
                    int n = ihr.NumRegisters;

                    if (data.Count >= s + n)
                    {
                        List<ushort> values = data.Skip(s).Take(n).ToList();
                        ihr.AddData(values.FromModbusRegisters(wordOrder));
                        // Published right after AddData, so the field still holds this block's
                        // bytes.
                        ihr.PublishData(ActualSystemTime);
                    }
                }
            }
        }
    }
}
