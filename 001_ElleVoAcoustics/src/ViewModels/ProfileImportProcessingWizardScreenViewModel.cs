/*
 * Lets a wizard step edit the processing part of a profile import. The constructor copies each
 * setting from the given ProcessingSpec into bindable properties, the view edits those properties,
 * and Save writes them back into the same spec object. Nothing reaches the spec until Save is
 * called, so leaving the step without saving leaves the spec unchanged. The choice lists for
 * pressure-to-depth method, gravity gradient, gravity model and geopotential method are filled
 * before the settings are copied, so each selected value is set after its list exists. Binning
 * values live in a child BinningSetupViewModel and are copied in and out with the rest.
 */
using System;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Acoustics.Models;
using ElleVo.Common.SeaWaterCalcs;
using ElleVo.Common.Units;
using ElleVo.Framework;

namespace ElleVo.Acoustics.ViewModels
{
    class ProfileImportProcessingWizardScreenViewModel : WizardScreen
    {
        /// <summary>
        /// The spec is held by reference. It supplies the initial values and is also the object
        /// Save writes into.
        /// </summary>
        private ProcessingSpec spec;

        private bool convertPressureToDepth;
        private PressureToDepthMethod pressureToDepthMethod;
        private Latitude lat;
        private Density density;
        private double gravityGradient;
        private GravityEquation gravityEquation;
        private BinningSetupViewModel _binningSetupViewModel;
        private IGeopotentialCtdMethod geopotentialCtdMethod;
        private bool _applyBinningOnImport;

        public ProfileImportProcessingWizardScreenViewModel(ProcessingSpec spec)
        {
            this.spec = spec;
            DisplayName = "Processing Settings";

            // Offers every member of the PressureToDepthMethod enum as a choice, in declaration
            // order.
            AvailablePressureToDepthMethods = new BindableCollection<PressureToDepthMethod>(Enum.GetValues(typeof(PressureToDepthMethod)).Cast<PressureToDepthMethod>());
            
            // Gravity gradients and gravity models are pairs of a value and its display text. The
            // selected GravityGradient and GravityEquation hold only the value part.
            GravityGradients = new BindableCollection<Tuple<double, string>>(ElleVo.Common.SeaWaterCalcs.GravityGradient.GravityGradientOptions);
            GravityModels = new BindableCollection<Tuple<GravityEquation, string>>(SurfaceGravityEquationBase.EquationOptions);
            GeopotentialCtdMethods = new BindableCollection<IGeopotentialCtdMethod>(GeopotentialMethodBase.GeopotentialCtdMethods);

            ConvertPressureToDepth = spec.ConvertPressureToDepth;
            PressureToDepthMethod = spec.PressureToDepthMethod;
            Density = spec.ManualDensity;
            Lat = spec.Lat;
            CalculateDensity = spec.CalculateDensity;
            GravityGradient = spec.GravityGradient;
            GravityEquation = spec.GravityEquation;
            // Matches the stored method code against the available methods. If no method has that
            // code, the selection is null.
            GeopotentialCtdMethod = GeopotentialCtdMethods.FirstOrDefault(i => i.Code == spec.GeopotentialCtdMethodCode);

            ApplyBinningOnImport = spec.ApplyBinningOnImport;
            // The child binning view model shows no dialog buttons. It starts from the spec's
            // pressure interval, depth interval and binning option.
            BinningSetupViewModel = new BinningSetupViewModel(DialogButtons.None)
                                        { BinningInterval = spec.PressureBinInterval, BinningDepth = spec.DepthBinInterval, SelectedBinningOption = spec.BinningOption }; ;
        }

        public bool ConvertPressureToDepth
        {
            get => convertPressureToDepth;
            set { convertPressureToDepth = value;
                NotifyOfPropertyChange();
            }
        }

        public BindableCollection<PressureToDepthMethod> AvailablePressureToDepthMethods { get; }
        public PressureToDepthMethod PressureToDepthMethod
        {
            get => pressureToDepthMethod;
            set
            {
                pressureToDepthMethod = value;
                NotifyOfPropertyChange();
                // IsDensity, IsUnesco and IsDynamic are derived from this value, so their bindings
                // are told to re-read it as well.
                NotifyOfPropertyChange(nameof(IsDensity));
                NotifyOfPropertyChange(nameof(IsUnesco));
                NotifyOfPropertyChange(nameof(IsDynamic));
            }
        }
        public Latitude Lat
        {
            get => lat;
            set { lat = value;
                NotifyOfPropertyChange();
            }
        }
        public Density Density
        {
            get => density;
            set { density = value;
                NotifyOfPropertyChange();
            }
        }
        public bool CalculateDensity { get; set; }
        
        
        public bool IsDensity => PressureToDepthMethod == PressureToDepthMethod.Density;
        public bool IsUnesco => PressureToDepthMethod == PressureToDepthMethod.Unesco;
        public bool IsDynamic => PressureToDepthMethod == PressureToDepthMethod.Dynamic;



        public IObservableCollection<Tuple<double, string>> GravityGradients { get; }
        public double GravityGradient {
            get => gravityGradient;
            set { gravityGradient = value;
            NotifyOfPropertyChange();
            }
        }

        public IObservableCollection<Tuple<GravityEquation, string>> GravityModels { get; }
        public GravityEquation GravityEquation
        {
            get => gravityEquation;
            set
            {
                gravityEquation = value;
                NotifyOfPropertyChange();
            }
        }

        public IObservableCollection<IGeopotentialCtdMethod> GeopotentialCtdMethods { get; }
        public IGeopotentialCtdMethod GeopotentialCtdMethod
        {
            get => geopotentialCtdMethod;
            set
            {
                // Assigning the same instance again raises no change notification.
                if (ReferenceEquals(this.geopotentialCtdMethod, value))
                    return;
                geopotentialCtdMethod = value;
                NotifyOfPropertyChange();
            }
        }

        public bool ApplyBinningOnImport
        {
            get => _applyBinningOnImport;
            set
            {
                if (value == _applyBinningOnImport)
                    return;
                _applyBinningOnImport = value;
                NotifyOfPropertyChange();
            }
        }

        public BinningSetupViewModel BinningSetupViewModel
        {
            get => _binningSetupViewModel;
            set
            {
                if (Equals(value, _binningSetupViewModel))
                    return;
                _binningSetupViewModel = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Copies every edited value back into the spec. Binning values are read from the child
        /// view model at this moment, so edits made there after Save are not stored.
        /// </summary>
        public override void Save()
        {
            spec.ConvertPressureToDepth = ConvertPressureToDepth;
            spec.PressureToDepthMethod = PressureToDepthMethod;
            spec.ManualDensity = Density;
            spec.CalculateDensity = CalculateDensity;
            spec.GravityGradient = GravityGradient;
            spec.GravityEquation = GravityEquation;
            // With no method selected, the spec keeps whatever code it already had.
            if (GeopotentialCtdMethod != null)
                spec.GeopotentialCtdMethodCode = GeopotentialCtdMethod.Code;
            spec.Lat = Lat;
            spec.ApplyBinningOnImport = ApplyBinningOnImport;
            spec.BinningOption = BinningSetupViewModel.SelectedBinningOption;
            spec.DepthBinInterval = BinningSetupViewModel.BinningDepth;
            spec.PressureBinInterval = BinningSetupViewModel.BinningInterval;
        }
    }
}
