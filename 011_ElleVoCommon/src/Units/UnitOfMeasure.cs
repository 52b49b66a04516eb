/*
 * Describes one unit by its integer code, name, abbreviation and two factors, all fixed at
 * construction. Conversion between two units is a ratio of their FactorB/FactorC quotients.
 */
namespace ElleVo.Common.Units
{
    public class UnitOfMeasure
    {
        #region Constructor
        #region Constructors
        public UnitOfMeasure(int code, string name, string abreviation, double factorB, double factorC)
        {
            Code = code;
            Name = name;
            Abreviation = abreviation;
            FactorB = factorB;
            FactorC = factorC;
        }
        #endregion
        #endregion

        #region Methods
        #region Properties
        #region Public Properties
        public int Code { get; private set; }

        public string Name { get; private set; }

        public string Abreviation { get; private set; }

        public double FactorB { get; private set; }

        public double FactorC { get; private set; }
        #endregion
        #endregion

        #region Public Methods
        public double ToScaleFactor(UnitOfMeasure toUom)
        {
            // Divides this unit's B/C quotient by the target's. For example, B=1000 and C=1
            // against B=1 and C=1 gives 1000. Zero factors give Infinity or NaN instead of an
            // exception, and a null target throws.
            var scale = (FactorB / FactorC) / (toUom.FactorB / toUom.FactorC);
            return scale;
        }

        public override string ToString()
        {
            return $"{Code}: {Name}";
        }
        #endregion
        #endregion
    }
}
