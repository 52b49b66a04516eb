/*
 * Picks the editor screen for a layback value by its runtime type: a fixed-value screen or a table
 * screen.
 */
using Caliburn.Micro;
using ElleVo.LaybackConnection.Models;

namespace ElleVo.LaybackConnection.ViewModels
{
    static class LaybackValueViewModelFactory
    {
        public static Screen Create(ILaybackValueModel model)
        {
            if (model is FixedLaybackValue fixedLaybackValue)
            {
                return new FixedLaybackViewModel(fixedLaybackValue);
            }
            else if (model is LaybackTable laybackTable)
            {
                return new LaybackTableViewModel(laybackTable);
            }

            // Any other type, null included, gets an ArgumentException.
            throw new System.ArgumentException();
        }
    }
}
