/*
 * Builds the field definition view model that matches the runtime type of the model. Types are
 * tested in this order: delimited, fixed length, Modbus. Any other type, and null, throws
 * NotImplementedException.
 */
using System;

namespace ElleVo.Common.ViewModels
{
    public static class FieldDefinitionViewModelFactory
    {
        public static FieldDefinitionViewModel Create(FieldDefinition def)
        {
            if (def is DelimitedFieldDefinition)
            {
                return new DelimitedFieldDefinitionViewModel(def as DelimitedFieldDefinition);
            }
            if (def is FixedLengthFieldDefinition)
            {
                return new FixedLengthFieldDefinitionViewModel(def as FixedLengthFieldDefinition);
            }
            if (def is ModbusFieldDefinition)
            {
                return new ModbusFieldDefinitionViewModel(def as ModbusFieldDefinition);
            }
            throw new NotImplementedException();
        }
    }
}
