/*
 * Edits a Modbus field definition. It adds byte order and value type copies, taken from the model,
 * to the base buffer. Unlike the other field subclasses, SaveChanges and RevertChanges handle the
 * Modbus fields first and then call the base version.
 */
namespace ElleVo.Common.ViewModels
{
    public class ModbusFieldDefinitionViewModel : FieldDefinitionViewModel
    {
        public ModbusFieldDefinitionViewModel(ModbusFieldDefinition modbusFd) : base(modbusFd)
        {
            isBigEndian = modbusFd.IsBigEndian;
            valueType = modbusFd.ValueType;
        }

        /// <summary>
        /// The constructor only accepts a ModbusFieldDefinition, so this cast matches the stored
        /// model.
        /// </summary>
        private ModbusFieldDefinition ModbusFd { get { return this.fieldDefinition as ModbusFieldDefinition; } }

        private bool isBigEndian;

        public bool IsBigEndian
        {
            get { return isBigEndian; }
            set
            {
                isBigEndian = value;
                RaisePropertyChanged("IsBigEndian");
            }
        }

        private ValueDataType valueType;

        public ValueDataType ValueType
        {
            get { return valueType; }
            set
            {
                valueType = value;
                NotifyOfPropertyChange("ValueType");
            }
        }

        public override bool HasChanges()
        {
            // Shared fields are compared first. Byte order and value type are checked only when
            // those match.
            if (base.HasChanges())
            {
                return true;
            }
            if (ModbusFd.IsBigEndian != isBigEndian)
            {
                return true;
            }
            if (ModbusFd.ValueType != ValueType)
            {
                return true;
            }
            return false;
        }

        public override void SaveChanges()
        {
            if (ModbusFd.IsBigEndian != isBigEndian)
            {
                ModbusFd.IsBigEndian = isBigEndian;
            }
            if (ModbusFd.ValueType != ValueType)
            {
                ModbusFd.ValueType = ValueType;
            }
            // The base save runs last, so its UpdateField call happens after the byte order and
            // value type are written.
            base.SaveChanges();
        }

        public override void RevertChanges()
        {
            if (ModbusFd.IsBigEndian != isBigEndian)
            {
                IsBigEndian = ModbusFd.IsBigEndian;
            }
            if (ModbusFd.ValueType != ValueType)
            {
                ValueType = ModbusFd.ValueType;
            }
            // The Modbus values are restored before the shared fields.
            base.RevertChanges();
        }
    }
}
