// Stand-in for NModbus4 (Modbus.Utility): a value that holds either an A or a B.
using System;

namespace Modbus.Utility
{
    public enum DiscriminatedUnionOption
    {
        A,
        B
    }

    /// <summary>
    /// This stub only builds option B; NModbus4 also has CreateA and A.
    /// </summary>
    public class DiscriminatedUnion<TA, TB>
    {
        private TB optionB;

        public DiscriminatedUnionOption Option { get; private set; }

        public TB B
        {
            get
            {
                if (Option != DiscriminatedUnionOption.B)
                    throw new InvalidOperationException("The union holds option A.");
                return optionB;
            }
        }

        public static DiscriminatedUnion<TA, TB> CreateB(TB b) =>
            new DiscriminatedUnion<TA, TB> { optionB = b, Option = DiscriminatedUnionOption.B };
    }
}
