/*
 * Extends the provider with an id, adding and removing calculations, saving configuration and a
 * config-changed event.
 */
using System;
using ElleVo.Calculations.Models;

namespace ElleVo.Calculations
{
    public interface ICalculationService : ICalculationProvider
    {
        Guid Id { get; }
        void Add(ICalculation calculation);
        void Remove(ICalculation calculation);

        void SaveConfig();
        event EventHandler<EventArgs> ConfigChanged;
    }
}
