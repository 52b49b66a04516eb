/*
 * Wraps an angular rate configuration object as a Caliburn.Micro screen for editing. The filter
 * type and filter length properties hold no value of their own and read and write straight through
 * to that object. The filter choices are copied once into a bindable collection when the screen is
 * built.
 */
using Caliburn.Micro;
using System;
using ElleVo.Calculations.RigidBody.Models;

namespace ElleVo.Calculations.RigidBody.ViewModels {
    public class ConfigureAngularRateCalculationViewModel: Screen {
        public ConfigureAngularRateCalculationViewModel (AngularRateConfig config) {
            Config = config;
            DisplayName = "Angular Rate";
            FilterOptions = new BindableCollection<Tuple<AngularRateFilterType, string>> (AngularRateConfig.FilterOptions);
        }

        public AngularRateConfig Config { get; }

        public IObservableCollection<Tuple<AngularRateFilterType, string>> FilterOptions { get; }

        public AngularRateFilterType FilterType {
            get => Config.FilterType;
            set => Config.FilterType  = value;
        }

        public int FilterLength {
            get => Config.FilterLength;
            set => Config.FilterLength = value;
        }
    }
}
