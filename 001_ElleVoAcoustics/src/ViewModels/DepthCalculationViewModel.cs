/*
 * Edits a depth-calculation config in a dialog without touching the caller's object until a save
 * succeeds. UpdateConfig keeps the given config as modelConfig and binds every property to
 * LocalConfig, a new DepthCalcConfig built from it. Each setter writes LocalConfig, and those that
 * affect the IOGP code rerun UpdateConformanceMethod. HasChanges compares the two configs,
 * RevertChanges rebuilds from modelConfig, and SaveChangesAsync sends LocalConfig to the editing
 * service and copies it into modelConfig only when the service reports success.
 * DepthCalculationRef is a small Id and Name pair taken from a config.
 */
using Caliburn.Micro;
using ElleVo.Acoustics.Models;
using ElleVo.Common.Extensions;
using ElleVo.Common.SeaWaterCalcs;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ElleVo.Acoustics.ViewModels
{
    public class DepthCalculationRef : BindableObject
    {
        /// <summary>
        /// Each read builds a new instance with Id -1 and Name "NONE", the same values a null
        /// config gives the constructor.
        /// </summary>
        public static DepthCalculationRef None => new DepthCalculationRef(null);

        public DepthCalculationRef(DepthCalcConfig config)
        {
            if (config is null)
            {
                Id = -1;
                Name = "NONE";
                return;
            }
            Id = config.Id;
            Name = config.Name;
        }

        public int Id { get; }
        public string Name { get; }
    }

    public class DepthCalculationViewModel : AsyncSaveableScreen
    {
        private readonly IDepthCalcEditingService editingService;

        private DepthCalcConfig modelConfig;
        private readonly IProfileSummaryProvider svpProvider;
        private IGeopotentialCtdMethod geopotentialCtdMethod;

        public DepthCalculationViewModel(DepthCalcConfig config, IDepthCalcEditingService editingService, IProfileSummaryProvider svpProvider, DialogButtons buttons = DialogButtons.Ok | DialogButtons.Cancel)
            : base(buttons)
        {
            DisplayName = "Configure Depth Calculation";
            AvailablePressureToDepthMethods = new BindableCollection<PressureToDepthMethod>(
                Enum.GetValues(typeof(PressureToDepthMethod)).Cast<PressureToDepthMethod>());
            AvailableGravityEquations = new BindableCollection<GravityEquation>(
                Enum.GetValues(typeof(GravityEquation)).Cast<GravityEquation>());

            this.editingService = editingService;
            this.svpProvider = svpProvider;
            GravityGradients = new BindableCollection<Tuple<double, string>>(ElleVo.Common.SeaWaterCalcs.GravityGradient.GravityGradientOptions);
            GeopotentialCtdMethods = new BindableCollection<IGeopotentialCtdMethod>(GeopotentialMethodBase.GeopotentialCtdMethods);
            SoundVelocityProfiles = new BindableCollection<Models.Profile>();

            // Must run last: UpdateConfig reads the profile collection and svpProvider set just
            // above, and LocalConfig stays null until it runs.
            UpdateConfig(config);
        }

        public IObservableCollection<Tuple<double, string>> GravityGradients { get; }

        public DepthCalcConfig LocalConfig { get; set; }

        private void UpdateConfig(DepthCalcConfig config)
        {
            SoundVelocityProfiles.Clear();
            // A "None" entry with Guid.Empty comes first, so a config with no profile selected
            // still finds a matching item in SelectedProfile.
            SoundVelocityProfiles.Add(new Models.Profile(Guid.Empty, "None"));
            SoundVelocityProfiles.AddRange(svpProvider.Profiles);
            modelConfig = config;
            // Assigned before UpdateConformanceMethod, which reads the gravity, method and
            // geopotential settings through LocalConfig.
            this.LocalConfig = new DepthCalcConfig(config);
            UpdateConformanceMethod();
            // Refresh raises change notices for all properties, since every binding now points at
            // a new LocalConfig.
            this.Refresh();
        }

        public int Id => this.LocalConfig.Id;

        public string Name
        {
            get => this.LocalConfig.Name;
            set
            {
                this.LocalConfig.Name = value;
                NotifyOfPropertyChange(nameof(Name));
            }
        }

        public Latitude Lat
        {
            get => this.LocalConfig.Lat;
            set
            {
                this.LocalConfig.Lat = value;
                NotifyOfPropertyChange(nameof(Lat));
            }
        }

        public Density Density
        {
            get => this.LocalConfig.Density;
            set
            {
                this.LocalConfig.Density = value;
                NotifyOfPropertyChange(nameof(Density));
            }
        }

        public double GravityGradient
        {
            get => this.LocalConfig.GravityGradient;
            set
            {
                this.LocalConfig.GravityGradient = value;
                UpdateConformanceMethod();
                NotifyOfPropertyChange(nameof(GravityGradient));
            }
        }

        public BindableCollection<PressureToDepthMethod> AvailablePressureToDepthMethods { get; }

        public PressureToDepthMethod PressureToDepthMethod
        {
            get => this.LocalConfig.PressureToDepthMethod;
            set
            {
                this.LocalConfig.PressureToDepthMethod = value;
                UpdateConformanceMethod();
                NotifyOfPropertyChange(nameof(PressureToDepthMethod));
                // IsDynamic, IsDensity and IsUnesco are derived from this value, so each needs its
                // own notice.
                NotifyOfPropertyChange(nameof(IsDynamic));
                NotifyOfPropertyChange(nameof(IsDensity));
                NotifyOfPropertyChange(nameof(IsUnesco));
            }
        }

        public bool IsDynamic => this.PressureToDepthMethod == PressureToDepthMethod.Dynamic;
        public bool IsDensity => this.PressureToDepthMethod == PressureToDepthMethod.Density;
        public bool IsUnesco => this.PressureToDepthMethod == PressureToDepthMethod.Unesco;

        public BindableCollection<GravityEquation> AvailableGravityEquations { get; }

        public GravityEquation GravityEquation
        {
            get => this.LocalConfig.GravityEquation;
            set
            {
                this.LocalConfig.GravityEquation = value;
                UpdateConformanceMethod();
                NotifyOfPropertyChange(nameof(GravityEquation));
            }
        }

        public BindableCollection<Models.Profile> SoundVelocityProfiles { get; set; }

        public Models.Profile SelectedProfile
        {
            get
            {
                // Returns null when no loaded profile has the stored id.
                return SoundVelocityProfiles.FirstOrDefault(s => s.Id == this.LocalConfig.SelectedCtdId);
            }
            set
            {
                // A null selection is stored as Guid.Empty, which maps back to the "None" entry.
                this.LocalConfig.SelectedCtdId = value?.Id ?? Guid.Empty;
                NotifyOfPropertyChange(nameof(SelectedProfile));
            }
        }

        public IObservableCollection<IGeopotentialCtdMethod> GeopotentialCtdMethods { get; }
        public IGeopotentialCtdMethod GeopotentialCtdMethod
        {
            // The getter looks the method up by code from the config, and the setter compares
            // against that same lookup so it stays in step after a revert.
            get => GeopotentialCtdMethods.FirstOrDefault(t => t.Code == this.LocalConfig.GeopotentialCtdMethodCode);
            set
            {
                // An equal value returns early, with no recalculation and no notice.
                if (GeopotentialCtdMethod == value)
                    return;
                geopotentialCtdMethod = value;
                this.LocalConfig.GeopotentialCtdMethodCode = value.Code;
                UpdateConformanceMethod();
                NotifyOfPropertyChange(nameof(GeopotentialCtdMethod));
            }
        }

        private string _conformanceMessage;
        public string ConformanceMessage
        {
            get => _conformanceMessage;
            set
            {
                // Skips unchanged text, so repeated recalculations raise no notice.
                if (value == _conformanceMessage)
                    return;
                _conformanceMessage = value;
                NotifyOfPropertyChange(nameof(ConformanceMessage));
            }
        }

        private void UpdateConformanceMethod()
        {
            var unitsDigit = "1";
            // Null when no geopotential method matches the stored code.
            var revisionMethodDigits = GeopotentialCtdMethod?.Code?.GetDigits();

            string gravityDigit;
            // The gravity digit needs an exact match of both equation and gradient, with gradients
            // compared by == against the named constants. Any other pair gives "_", which keeps
            // the message empty.
            if (GravityEquation == GravityEquation.IAG1980 && GravityGradient == 0d)
                gravityDigit = "3";
            else if (GravityEquation == GravityEquation.IAG1967 && GravityGradient == 0d)
                gravityDigit = "4";
            else if (GravityEquation == GravityEquation.IAG1967 && GravityGradient == ElleVo.Common.SeaWaterCalcs.GravityGradient.Saunders)
                gravityDigit = "5";
            else if (GravityEquation == GravityEquation.IAG1967 && GravityGradient == ElleVo.Common.SeaWaterCalcs.GravityGradient.FofonoffMillard)
                gravityDigit = "6";
            else
                gravityDigit = "_";

            // Example: the Dynamic method, IAG1980 with a gradient of 0, and method digits "2"
            // give "Selection conforms to IOGP conversion code 123". Choosing Density instead
            // clears the message.
            if (PressureToDepthMethod == PressureToDepthMethod.Dynamic 
                && gravityDigit != "_"
                && !string.IsNullOrWhiteSpace(revisionMethodDigits))
            {
                ConformanceMessage = $"Selection conforms to IOGP conversion code {unitsDigit}{revisionMethodDigits}{gravityDigit}";
            }
            else
            {
                ConformanceMessage = string.Empty;
            }
        }

        public override bool HasChanges()
        {
            // Relies on DepthCalcConfig.Equals, so any edit that Equals sees as different counts
            // as a change.
            return !this.LocalConfig.Equals(modelConfig);
        }

        public override void SaveChanges()
        {
            // Do nothing - continue in Async task
        }

        public override void RevertChanges()
        {
            // Discards edits by rebuilding LocalConfig and the profile list from modelConfig.
            UpdateConfig(modelConfig);
        }

        public override async Task SaveChangesAsync()
        {
            // The service result decides success. On true, modelConfig is updated in place from
            // LocalConfig, so holders of that object see the saved values.
            if (await editingService.UpdateDepthCalcConfig(this.LocalConfig, CancellationToken.None, true))
            {
                modelConfig.UpdateFrom(this.LocalConfig);
            }
            else
            {
                // On failure the edits are dropped by swapping in a fresh config built from
                // modelConfig.
                this.LocalConfig = new DepthCalcConfig(modelConfig);
            }
        }
    }
}
