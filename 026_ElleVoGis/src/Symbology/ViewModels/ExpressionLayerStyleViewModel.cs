/*
 * Edits one expression-based layer style. It wraps an ExpressionLayerStyle, exposes its expression
 * for binding, and lists the attribute names of the layer's feature so the user can build the
 * expression from them. Line and fill brushes and the line thickness are read through the
 * inherited VectorStyleViewModel chain down to the line, fill and symbol view models. Validation
 * runs through IDataErrorInfo: a lookup of "Expression" compiles the text as a boolean feature
 * expression, returns any failure message, and sets or clears a bit in a flags field that IsError
 * reports on.
 */
namespace ElleVo.Gis.Symbology.ViewModels
{
    #region Using Directives

    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows.Media;

    using ElleVo.Common;
    using ElleVo.Common.Extensions;
    using ElleVo.Gis.Layers;

    using Caliburn.Micro;

    #endregion

    class ExpressionLayerStyleViewModel : LayerStyleViewModel, IDataErrorInfo, ISequencedObject
    {
        /// <summary>
        /// One bit per validated property, so propertyError can record several failing fields in a
        /// single value.
        /// </summary>
        [Flags]
        enum PropertyFields
        {
            Expression = 1,
        }

        PropertyFields propertyError;

        #region Construction

        public ExpressionLayerStyleViewModel(ExpressionLayerStyle layerStyle)
            : base(layerStyle)
        {
            DisplayName = LocalizedResources.Strings.ExpressionLayerStyleConfig;
            // The ObservableCollection constructor copies the names, so the list is fixed at
            // construction and later attribute changes on the feature do not appear here.
            Attributes = new ObservableCollection<string>(layerStyle.LayerData.Feature.Attributes.GetNames());
        }

        #endregion

        public ObservableCollection<string> Attributes { get; }

        public ExpressionLayerStyle ExpressionLayerStyle
        {
            // The constructor only accepts an ExpressionLayerStyle, so this cast of the base field
            // succeeds for every instance built through it.
            get { return layerStyle as ExpressionLayerStyle; }
        }

        public string Expression
        {
            get { return ExpressionLayerStyle.Expression; }
            // The setter goes through UpdateExpression instead of assigning, and raises no
            // property-change notification here.
            set { ExpressionLayerStyle.UpdateExpression(value); }
        }

        public int SequenceNumber { get; set; }

        public SolidColorBrush LineBrush
        {
            get { return VectorStyleViewModel.RenderStyleViewModel.LineStyleViewModel.LineBrush; }
        }

        public double LineThickness
        {
            get { return VectorStyleViewModel.RenderStyleViewModel.LineStyleViewModel.Thickness; }
        }

        public SolidColorBrush FillBrush
        {
            get { return VectorStyleViewModel.RenderStyleViewModel.FillStyleViewModel.FillBrush; }
        }

        public SolidColorBrush SymbolBrush
        {
            get { return VectorStyleViewModel.RenderStyleViewModel.SymbolStyleViewModel.FillBrush; }
        }

        /// <summary>
        /// Success is judged only by whether FeatureExpression&lt;bool&gt;.Create throws; the built
        /// expression is discarded. Blank or whitespace input returns false with an empty reason,
        /// so the error bit is set but no message text appears. Any exception's message becomes the
        /// reason.
        /// </summary>
        internal static bool ValidateExpression(string expression, IGisLayerData data, out string reason)
        {
            reason = string.Empty;
            if (string.IsNullOrWhiteSpace(expression))
                return false;

            try
            {
                FeatureExpression<bool>.Create(data.Feature, expression);
            }
            catch (Exception ex)
            {
                reason = ex.Message;
                return false;
            }

            return true;
        }

        public void Ok()
        {
            TryClose();
        }

        #region Implementation of IDataErrorInfo

        public string Error
        {
            get { return null; }
        }

        /// <summary>
        /// Holds the result of the last indexer call, so IsError is only current once the indexer
        /// has run for the fields it checks.
        /// </summary>
        bool error;

        public bool IsError()
        {
            return error;
        }

        public string this[string property]
        {
            get
            {
                string result = null;

                // Only "Expression" is validated; any other property name returns null and leaves
                // the flags as they were.
                if (property == "Expression")
                {
                    if (ValidateExpression(Expression, ExpressionLayerStyle.LayerData, out result))
                        propertyError &= ~PropertyFields.Expression;
                    else
                        propertyError |= PropertyFields.Expression;
                }

                // Any set bit means an error; with the single flag this is true exactly when the
                // last expression check failed.
                error = (int)propertyError > 0;
                return result;
            }
        }
        #endregion
    }
}
