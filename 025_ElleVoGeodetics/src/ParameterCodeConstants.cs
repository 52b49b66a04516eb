/*
 * Integer codes that identify coordinate operation parameters, so code reading transformation and
 * projection parameters can use names instead of bare numbers. The class is internal, so the codes
 * are only visible inside this assembly.
 */
namespace ElleVo.Geodetics
{
    internal static class ParameterCodeConstants
    {
        public const int VerticalOffset = 8603;
        /// <summary>
        /// Translation, rotation and scale difference codes describe a seven-parameter datum shift.
        /// </summary>
        public const int XAxisTranslation = 8605;
        public const int YAxisTranslation = 8606;
        public const int ZAxisTranslation = 8607;
        public const int XAxisRotation = 8608;
        public const int YAxisRotation = 8609;
        public const int ZAxisRotation = 8610;
        public const int ScaleDifference = 8611;
        /// <summary>
        /// Natural origin and false origin codes are the defining parameters of map projections.
        /// </summary>
        public const int LatitudeOfNaturalOrigin = 8801;
        public const int LongitudeOfNaturalOrigin = 8802;
        public const int ScaleFactorAtNaturalOrigin = 8805;
        public const int FalseEasting = 8806;
        public const int FalseNorthing = 8807;
        public const int LatitudeOfFalseOrigin = 8821;
        public const int LongitudeOfFalseOriginAtCentralMeridian = 8822;
        public const int LatitudeOfFirstStandardParallel = 8823;
        public const int LatitudeOfSecondStandardParallel = 8824;
        public const int EastingAtFalseOrigin = 8826;
        public const int NorthingAtFalseOrigin = 8827;
        /// <summary>
        /// Rate-of-change codes match the translation, rotation and scale codes above;
        /// TimeReference gives the epoch they are measured from.
        /// </summary>
        public const int RateOfChangeOfXAxisTranslation = 1040;
        public const int RateOfChangeOfYAxisTranslation = 1041;
        public const int RateOfChangeOfZAxisTranslation = 1042;
        public const int RateOfChangeOfXAxisRotation = 1043;
        public const int RateOfChangeOfYAxisRotation = 1044;
        public const int RateOfChangeOfZAxisRotation = 1045;
        public const int RateOfChangeOfScaleDifference = 1046;
        public const int TimeReference = 1047;
    }
}
