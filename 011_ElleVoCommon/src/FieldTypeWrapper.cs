namespace ElleVo.Common
{
    /// <summary>
    /// Class defines Field Types Required For Log File 
    /// </summary>
    public class FieldTypeWrapper
    {
        /// <summary>
        /// Both values are fixed here because the properties have no setters; a different
        /// requirement needs a new instance.
        /// </summary>
        public FieldTypeWrapper(FieldType type, bool isRequired)
        {
            FieldType = type;
            IsRequired = isRequired;
        }

        // Value of this field type.
        public FieldType FieldType { get; }

        // True if field is required for log file
        public bool IsRequired { get; }
    }
}
