/*
 * A class-level attribute that stores any number of description strings, given positionally, in
 * the Descriptions array exactly as passed.
 */
using System;

namespace ElleVo.NavViewCore.Observations
{
    [AttributeUsage(System.AttributeTargets.Class)]
    public sealed class DataSourceDescriptorAttribute : Attribute
    {
        // This is a positional argument
        public DataSourceDescriptorAttribute(params string[] descriptions)            
        {
            this.Descriptions = descriptions;
        }

        public string[] Descriptions { get; set; }
    }
}
