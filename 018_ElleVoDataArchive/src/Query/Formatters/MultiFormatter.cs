/*
 * Formats observations into several output columns at once, one string per output item, using a
 * compound formatter that subclasses provide. OutputItems is built either by SetupNewItems or from
 * an "Items" XML element, written back by ToXElement and exchanged with FormatterConfig through
 * UpdateConfig and GetConfig. Each formatted row is appended to MultiFormattedObservations, which
 * ListOfElementsAt indexes. When there is no observation, a row of "--" placeholders is produced,
 * one per item marked for output.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Query.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.DataArchive.Query.Models
{
    public abstract class MultiFormatter<T, T1> : Formatter<T, T1>, ICompoundFormatter
        where T : Observation
        where T1 : BaseObs
    {
        /// <summary>
        /// Subclasses supply the formatter that turns one observation into a row of strings, one
        /// per output column.
        /// </summary>
        protected abstract CompoundObservationFormatter<T> CompoundObservationFormatter { get; }

        protected MultiFormatter(QueryDataSourceProvider<T> provider, bool headerIsFullPath = false) : base(provider, headerIsFullPath)
        {
            MultiFormattedObservations = new List<IEnumerable<string>>();
            OutputItems = new List<FormattableItem>();
            SetupNewItems(headerIsFullPath);
        }

        /// <summary>
        ///     Clone from another MultiFormatter
        /// </summary>
        /// <param name="other"></param>
        protected MultiFormatter(MultiFormatter<T, T1> other) : base(other)
        {
            OutputItems = new List<FormattableItem>();
            MultiFormattedObservations = new List<IEnumerable<string>>();
            // The property is assigned the other formatter's list, so both instances share one
            // OutputItems list, and UpdateConfig on either one clears and refills it for both.
            OutputItems = other.OutputItems;
        }

        protected MultiFormatter(XElement element) : base(element)
        {
            OutputItems = new List<FormattableItem>();
            MultiFormattedObservations = new List<IEnumerable<string>>();

            var itemsEl = element.Element("Items");

            if (itemsEl != null)
            {
                var formattableItems = new List<FormattableItem>();
                // Each Item element is created on its own, so one that fails is traced and
                // skipped, and the loaded list can end up shorter than the saved one.
                foreach (var item in itemsEl.Elements("Item"))
                {
                    try
                    {
                        var formattableItem = FormattableItemFactory.Create(item);
                        formattableItems.Add(formattableItem);
                    }
                    catch (Exception er)
                    {
                        Trace.WriteLine($"Failed to load field in queries output {Name} : {er.Message}");
                    }
                }

                OutputItems = formattableItems;
                SetupExistingItems();
            }
            else
            {
                // With no Items element, the default columns come from SetupNewItems, called with
                // headerIsFullpath left false.
                OutputItems = new List<FormattableItem>();

                // Backwards compatible for older projects (3.28.70.x) query files and general saving 
                SetupNewItems();
            }
        }

        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);

            if (OutputItems != null)
            {
                // Items are written under one "Items" element that holds one "Item" element each,
                // the same layout the XElement constructor reads back.
                var items = new XElement("Items");
                foreach (var formattableItem in OutputItems)
                {
                    items.Add(formattableItem.ToXElement("Item"));
                }

                element.Add(items);
            }


            return element;
        }

        public override void UpdateConfig(FormatterConfig formatterConfig)
        {
            // The list is cleared in place and rebuilt from the config items in their order, so
            // column order follows the config.
            OutputItems.Clear();
            foreach (var vm in formatterConfig.Items)
            {
                OutputItems.Add(FormattableItemFactory.Create(vm));
            }
        }

        public override void ClearObservations()
        {
            MultiFormattedObservations.Clear();
        }

        protected override void FormatData(IList<T> observations)
        {
            // Unlike the other paths, this one replaces the whole history with the rows produced
            // for the given observations instead of appending to it.
            MultiFormattedObservations = CompoundObservationFormatter.Format(observations).ToList();
        }

        protected override IEnumerable<string> FormatData(IList<T> observations, TimeSpan time)
        {
            var interpolatedObs = Interpolator.Interpolate(observations, time);
            InterpolatedObsevations.Add(interpolatedObs);
            // The row is materialised with ToList, so the stored copy and the returned one are the
            // same list and the formatter is not run again on enumeration.
            var formattedObservation = CompoundObservationFormatter.Format(interpolatedObs).ToList();
            MultiFormattedObservations.Add(formattedObservation);
            return formattedObservation;
        }

        protected override IEnumerable<string> FormatObservation(T observation)
        {
            // A null observation yields one "--" per item whose Output flag is set; for example 3
            // items with 2 marked for output give ["--","--"]. This row becomes
            // MostRecentFormattedObservation but is not added to the history.
            if (observation == null)
            {
                var newObservation = new List<string>();
                foreach (var output in OutputItems)
                {
                    if (output.Output)
                    {
                        newObservation.Add("--");
                    }
                }

                MostRecentFormattedObservation = newObservation;
                return newObservation;
            }

            InterpolatedObsevations.Add(observation);
            var formattedObs = CompoundObservationFormatter.Format(observation);
            MultiFormattedObservations.Add(formattedObs);
            return formattedObs;
        }

        public override IEnumerable<string> FormatFirstObservation()
        {
            // With no observations loaded, the same "--" placeholder row is returned so the column
            // count still matches the header; otherwise the base class formats the first
            // observation.
            if (Observations == null || !Observations.Any())
            {
                var newObservation = new List<string>();
                foreach (var output in OutputItems)
                {
                    if (output.Output)
                    {
                        newObservation.Add("--");
                    }
                }

                MostRecentFormattedObservation = newObservation;
                return newObservation;
            }

            return base.FormatFirstObservation();
        }

        public IList<IEnumerable<string>> MultiFormattedObservations { get; set; }
        public IList<FormattableItem> OutputItems { get; set; }

        public IEnumerable<string> ListOfElementsAt(int index)
        {
            // Indexes the row history; an index at or beyond the number of stored rows makes
            // ElementAt throw.
            return MultiFormattedObservations.ElementAt(index);
        }

        public virtual string GetHeaderSuffix(OutputItem outputItem)
        {
            return string.Empty;
        }

        protected abstract void SetupExistingItems();
        protected abstract void SetupNewItems(bool headerIsFullpath = false);

        public override FormatterConfig GetConfig()
        {
            // Items are rebuilt through FormattableItemFactory from each output item into a new
            // list, so the config does not hold this formatter's list.
            return new FormatterConfig
            {
                Id = Id,
                DataProvider = DataProvider,
                Items = OutputItems.Select(s => FormattableItemFactory.Create(s)).ToList()
            };
        }
    }
}
