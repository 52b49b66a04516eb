/*
 * Represents one selectable NMEA message type in the wizard. Checking an item creates its strategy
 * and adds its configuration page to a shared page collection. Unchecking removes both. The
 * non-generic base lets items for different strategy types share one list and be handled through
 * NmeaStrategy and StrategyType.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;

using Caliburn.Micro;

using ElleVo.Framework.ViewModels;
using ElleVo.IO.NmeaInput.Models;

namespace ElleVo.IO.NmeaInput.ViewModels
{
    public abstract class MessageTypeItem : PropertyChangedBase
    {
        #region Abstract Properties

        public abstract Type StrategyType { get; }
        public abstract NmeaStrategy NmeaStrategy { get; }

        #endregion

        #region Abstract Methods

        public abstract MessageTypeItem WithStrategy(NmeaStrategy strategy);
        protected abstract bool GetIsChecked();
        protected abstract void SetIsChecked(bool isChecked);

        #endregion

        #region Public Properties

        public string DisplayName { get; protected set; }

        public bool IsVisible { get; set; }

        public Visibility Visibility => IsVisible ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Checked state is not stored. It is true exactly when the item currently holds a
        /// strategy.
        /// </summary>
        public bool IsChecked
        {
            get { return GetIsChecked(); }
            set { SetIsChecked(value); }
        }

        #endregion
    }

    public class MessageTypeItem<T> : MessageTypeItem
      where T : NmeaStrategy
    {
        #region Private Fields

        private readonly Collection<ConfigurationPageViewModelBase> configurationPages;
        private ConfigurationPageViewModelBase viewModel;
        
        #endregion

        #region Construction

        public MessageTypeItem(string displayName, Func<T> createStrategyFunc, Func<T, ConfigurationPageViewModelBase> createVmFunc, Collection<ConfigurationPageViewModelBase> configurationPages, bool isVisible = true)
        {
            this.DisplayName = displayName;
            this.CreateStrategyFunc = createStrategyFunc;
            this.CreateVmFunc = createVmFunc;
            this.configurationPages = configurationPages;
            this.IsVisible = isVisible;
        }
        #endregion
        
        #region Abstract Implementations
        
        public override Type StrategyType => typeof(T);

        public T Strategy { get; private set; }

        public override NmeaStrategy NmeaStrategy => Strategy;

        public Func<T> CreateStrategyFunc { get; }

        public Func<T, ConfigurationPageViewModelBase> CreateVmFunc { get; }

        protected override bool GetIsChecked()
        {
            return Strategy != null;
        }

        protected override void SetIsChecked(bool isChecked)
        {
            // A new strategy is created only when none exists, so checking an already-checked item
            // keeps its current strategy and page.
            if (isChecked && Strategy == null)
                WithStrategy(CreateStrategyFunc());

            if (!isChecked)
                WithStrategy(null);
        }

        /// <summary>
        /// The cast turns a strategy of the wrong type into null, which clears the item as if it
        /// were unchecked.
        /// </summary>
        public override MessageTypeItem WithStrategy(NmeaStrategy strategy)
        {
            return WithStrategy(strategy as T);
        }

        /// <summary>
        /// When a strategy is set and there is no page yet, one page is built and added. Otherwise
        /// any existing page is removed. For example, unchecking sets Strategy to null and removes
        /// the page from the shared collection. Returning the item allows calls to be chained after
        /// construction.
        /// </summary>
        public MessageTypeItem<T> WithStrategy(T strategy)
        {
            this.Strategy = strategy;

            if (this.Strategy != null && viewModel == null)
            {
                this.viewModel = this.CreateVmFunc(Strategy);
                this.configurationPages.Add(viewModel);
            }
            else if (viewModel != null)
            {
                this.configurationPages.Remove(viewModel);
                this.viewModel = null;
            }

            return this;
        }

        #endregion
    }
}
