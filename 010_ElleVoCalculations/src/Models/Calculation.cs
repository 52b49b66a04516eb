/*
 * Provides the shared base for calculations: an id, name, description and colour, plus a data
 * source and view-model factory that subclasses assign. Subclasses implement XML saving and the
 * Load, OnLoaded, Unload and OnUnloaded lifecycle. Changes to configuration are announced through
 * ConfigChanged, and the alarm hooks do nothing unless overridden.
 */
using ElleVo.BigTextView.Models;
using ElleVo.Common.Interfaces;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Observations;
using System;
using System.ComponentModel;
using System.Windows.Media;
using System.Xml.Linq;

namespace ElleVo.Calculations.Models
{
    public abstract class Calculation : ICalculation
    {
        protected static Color DefaultColor = Colors.Aquamarine;
        protected DataSource dataSource;
        protected ICalculationViewModelFactory viewModelFactory;

        /// <summary>
        /// Each calculation starts with DefaultColor until Color or TheColor is assigned.
        /// </summary>
        internal Calculation(Guid id)
        {
            Id = id;
            Color = DefaultColor;
        }

        public virtual void ApplyConfig(XElement element) { }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public Color Color { get; set; }

        /// <summary>
        /// Text form of Color that both reads and parses through the Color type's TypeDescriptor
        /// converter, so a value written by the getter can be read back by the setter.
        /// </summary>
        protected string TheColor
        {
            get => TypeDescriptor.GetConverter(typeof(Color)).ConvertToString(Color);
            set => Color = (Color)TypeDescriptor.GetConverter(typeof(Color)).ConvertFrom(value);
        }

        public DataSource DataSource => dataSource;

        public TextItem TextItem { get; protected set; }

        public GuidanceObject GuidanceObject { get; protected set; }

        public abstract XElement ToXElement(XName name);

        public abstract void Load();

        public abstract void OnLoaded();

        public abstract void Unload();

        public abstract void OnUnloaded();

        public ICalculationViewModelFactory ViewModelFactory => viewModelFactory;

        public event EventHandler ConfigChanged;

        public void NotifyConfigChanged()
        {
            if (ConfigChanged != null) ConfigChanged(this, EventArgs.Empty);
        }

        public virtual void AddAlarms(ICommonAlarmService service) { }

        public virtual void RemoveAlarms(ICommonAlarmService service) { }
    }

}
