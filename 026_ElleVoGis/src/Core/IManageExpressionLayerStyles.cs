/*
 * Defines the contract for keeping a list of expression layer styles tied to one layer's data.
 * Styles can be added or removed singly or in batches, and the list can be reordered to match
 * sequences. The contract also inherits config-change notification.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Gis.Layers;
using ElleVo.Gis.Symbology;
using System.Collections.Generic;

namespace ElleVo.Gis.Core
{
    interface IManageExpressionLayerStyles : IConfigChanged
    {
        List<ExpressionLayerStyle> ExpressionLayerStyles { get; set; }
        void AddExpressionLayerStyle(ExpressionLayerStyle style);
        void AddExpressionLayerStyles(IEnumerable<ExpressionLayerStyle> styles);
        void RemoveExpressionLayerStyle(ExpressionLayerStyle style);
        void RemoveExpressionLayerStyles(IEnumerable<ExpressionLayerStyle> styles);
        IGisLayerData LayerData { get; }
        void UpdateOrderToMatchSequences();
    }
}
