/*
 * Installs GeodesyModel.Default() or a supplied model as the shared Geodesy model through
 * SetModel.
 */
using ElleVo.Geodetics.Models;

namespace ElleVo.Geodetics
{
    public static class GeodesyUnitTestFactory
    {
        public static void Init()
        {
            Geodesy.SetModel(GeodesyModel.Default());

        }

        public static void InitWithModel(GeodesyModel model)
        {
            Geodesy.SetModel(model);

        }
    }
}
