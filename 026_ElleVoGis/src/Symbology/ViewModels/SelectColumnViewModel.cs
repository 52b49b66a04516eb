/*
 * Offers a list of column names and raises ColumnNameSelected as soon as a non-null name is
 * chosen, before the usual property-change notification.
 */
namespace ElleVo.Gis.Symbology.ViewModels
{
    #region Using Directives

    using System;
    using System.Collections.Generic;

    using ElleVo.Common.Events;

    using Caliburn.Micro;

    #endregion

    class SelectColumnViewModel : Screen
    {
        string selectedColumnName;

        public SelectColumnViewModel(List<string> columnNames)
        {
            // The caller's list is kept by reference, so later changes to it show up here.
            ColumnNames = columnNames;
        }

        public List<string> ColumnNames { get; }

        public string SelectedColumnName
        {
            get { return selectedColumnName; }
            set
            {
                selectedColumnName = value;
                // Setting null updates the property without raising the event. Setting the same
                // name again raises it again, since there is no equality check.
                if (selectedColumnName != null)
                    NotifyColumnNameSelected(selectedColumnName);

                NotifyOfPropertyChange(() => SelectedColumnName);
            }
        }

        public event EventHandler<EventArgs<string>> ColumnNameSelected;

        void NotifyColumnNameSelected(string name)
        {
            // Copying the delegate first means an unsubscribe between the null check and the call
            // cannot leave it null.
            var handler = ColumnNameSelected;
            handler?.Invoke(this, name);
        }
    }
}
