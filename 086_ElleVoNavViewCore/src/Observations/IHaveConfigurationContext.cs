/*
 * Supplies functions to create or view a configuration context, an action to deactivate one, and a
 * configuration getter.
 */
using System;

namespace ElleVo.NavViewCore.Observations {
    public interface IHaveConfigurationContext {
        Func<object> CreateConfigurationContext { get; }
        Func<object> ViewConfigurationContext { get; }
        Action<object> DeactivateConfigurationContext { get; }
        Func<object> Configuration { get; }
    }
}
