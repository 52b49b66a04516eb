using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ElleVo.Calculations.RigidBody.ViewModels;

/// <summary>
/// View models over a list of models. Adding, inserting, removing, replacing and moving a view
/// model makes the same change to the model list, so the list always holds the models in the
/// order shown.
/// </summary>
public sealed class SyncViewModelCollection<TViewModel, TModel> : ObservableCollection<TViewModel>
{
    private readonly IList<TModel> _models;
    private readonly Func<TViewModel, TModel> _modelOf;

    public SyncViewModelCollection(IList<TModel> models, Func<TModel, TViewModel> createViewModel, Func<TViewModel, TModel> modelOf)
    {
        _models = models ?? throw new ArgumentNullException(nameof(models));
        _modelOf = modelOf;
        foreach (TModel model in models)
        {
            // Items bypasses InsertItem, so the models already in the list are not added again.
            Items.Add(createViewModel(model));
        }
    }

    protected override void InsertItem(int index, TViewModel item)
    {
        base.InsertItem(index, item);
        _models.Insert(index, _modelOf(item));
    }

    protected override void RemoveItem(int index)
    {
        base.RemoveItem(index);
        _models.RemoveAt(index);
    }

    protected override void SetItem(int index, TViewModel item)
    {
        base.SetItem(index, item);
        _models[index] = _modelOf(item);
    }

    protected override void MoveItem(int oldIndex, int newIndex)
    {
        base.MoveItem(oldIndex, newIndex);
        TModel model = _models[oldIndex];
        _models.RemoveAt(oldIndex);
        _models.Insert(newIndex, model);
    }

    protected override void ClearItems()
    {
        base.ClearItems();
        _models.Clear();
    }
}
