/*
 * A Compatt6 variant whose only changes are its identity: it shows and serializes the type name
 * "DPTi 6" and reports RangerTransponderType.DPTi6.
 */
using System;
using ElleVo.Acoustics.Interfaces;
using ElleVo.Common.Interfaces;

namespace ElleVo.Acoustics.Models
{
    public class DPTi6 : Compatt6
    {
        public const string DPTi6TypeName = "DPTi 6";

        public DPTi6()
            : this(Guid.NewGuid())
        {
        }

        public DPTi6(Guid id)
            : base(id)
        {
        }
        public override string DisplayTypeName => DPTi6TypeName;
        public override RangerTransponderType RangerTransponderType => RangerTransponderType.DPTi6;
        protected override string GetSerializationTypeName()
        {
            return DPTi6TypeName;
        }
    }
}
