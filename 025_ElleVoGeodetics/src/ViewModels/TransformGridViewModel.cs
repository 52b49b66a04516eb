/*
 * Builds a read-only, recursive view of a coordinate operation for display. A concatenated
 * operation gets a child TransformViewModel for each step, while a single operation gets a method
 * view-model that pairs the method's parameter definitions with their values by position.
 * Visibility properties depend on which of these two was built. Area, projection-method and
 * formula panels are shown or hidden by toggle commands that are created on first use and cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ElleVo.Common.Commands;
using ElleVo.Common.ViewModel;
using ElleVo.EPSGModel;

namespace ElleVo.Geodetics.ViewModels;

public class TransformViewModel : ViewModelBase
{
    public TransformViewModel(CoordinateOperation coordOp)
    {
        CoordOp = coordOp;
        // An area view-model is created for every operation, including each step of a concatenated
        // one.
        AreaVM = new AreaViewModel(coordOp.epsg_area);

        // At most one of ConcatenatedOperations and CoordOpMethodVM ends up non-null; both stay
        // null when the matching source data is missing.
        IsConcatenated = coordOp.CoordinateOperationType == CoordinateOperationType.ConcatenatedOperation;
        if (IsConcatenated)
        {
            if (coordOp.ConcatenatedCoordOpList != null)
            {
                ConcatenatedOperations = new List<TransformViewModel>();
                foreach (var concatenatedOp in coordOp.ConcatenatedCoordOpList)
                {
                    // This recurses: each step becomes a full TransformViewModel, so a step that
                    // is itself concatenated expands in turn.
                    ConcatenatedOperations.Add(new TransformViewModel(concatenatedOp.CoordinateOperation));
                }
            }
        }
        else
        {
            CoordOpMethodVM = coordOp.CoordOpMethod != null ? new CoordinateOperationMethodViewModel(coordOp.CoordOpMethod) : null;
        }
    }

    public CoordinateOperation CoordOp { get; set; }
    public string Name => CoordOp.coord_op_name;

    public int Code => CoordOp.coord_op_code;

    public string Version => CoordOp.coord_tfm_version;

    public string AreaName => CoordOp.epsg_area.area_name;

    public int? SourceCrsCode => CoordOp.source_crs_code;

    public int? TargetCrsCode => CoordOp.target_crs_code;

    public string Type => CoordOp.CoordinateOperationType.ToString();
    
    public string Scope => CoordOp.coord_op_scope;
    
    public string Remarks => CoordOp.remarks;

    #region View params

    #region Coordinate operation
    
    /// <summary>
    /// Derived from CoordOpMethodVM, so a concatenated operation, or one without a method,
    /// collapses the single-operation panel.
    /// </summary>
    public Visibility ShowSingleOp => CoordOpMethodVM == null ? Visibility.Collapsed : Visibility.Visible;

    public CoordinateOperationMethodViewModel CoordOpMethodVM { get; }

    #endregion Coordinate operation

    #region Concatenated list

    public bool IsConcatenated { get; }

    public bool IsNotConcatenated => !IsConcatenated;

    /// <summary>
    /// Collapsed for non-concatenated operations and for concatenated ones whose step list was
    /// null; an empty list still counts as visible.
    /// </summary>
    public Visibility ShowConcatenatedOp => ConcatenatedOperations == null ? Visibility.Collapsed : Visibility.Visible;

    public List<TransformViewModel> ConcatenatedOperations { get; }

    #endregion Concatenated list

    #region Area

    public AreaViewModel AreaVM { get; }

    public bool IsAreaDisplayed
    {
        get => isAreaDetailDisplayed;
        set
        {
            isAreaDetailDisplayed = value;
            OnPropertyChanged("IsAreaDisplayed");
        }
    }
    private bool isAreaDetailDisplayed;

    public ICommand ShowAreaCommand
    {
        get
        {
            if (showAreaCommand == null)
            {
                showAreaCommand = new RelayCommand(
                    param => { ShowArea(); },
                    param => true);
            }
            return showAreaCommand;

        }
    }
    private RelayCommand showAreaCommand;

    private void ShowArea() => IsAreaDisplayed = !IsAreaDisplayed;

    #endregion Area

    #endregion View params
}

/// <summary>
/// Adds a projection-method toggle to the base view; all construction is done by the base class.
/// </summary>
public class ConversionViewModel : TransformViewModel
{
    public ConversionViewModel(CoordinateOperation coordOp) : base(coordOp)
    {
    }

    #region View params

    #region Projection method

    public bool IsProjectionMethodDisplayed
    {
        get => isProjectionMethodDisplayed; 
        set
        {
            isProjectionMethodDisplayed = value;
            OnPropertyChanged("IsProjectionMethodDisplayed");
        }
    }
    private bool isProjectionMethodDisplayed;

    public ICommand ShowProjectionMethodCommand
    {
        get
        {
            if (showProjectionMethodCommand == null)
            {
                showProjectionMethodCommand = new RelayCommand(
                    param => { ProjectionMethod(); },
                    param => true);
            }
            return showProjectionMethodCommand;
        }
    }
    private RelayCommand showProjectionMethodCommand;
    private void ProjectionMethod() => IsProjectionMethodDisplayed = !IsProjectionMethodDisplayed;

    #endregion Projection method

    #endregion View params
}

public class CoordinateOperationMethodViewModel : ViewModelBase
{
    private readonly CoordinateOperationMethod coordOpMethod;

    public CoordinateOperationMethodViewModel(CoordinateOperationMethod coordOpMethod)
    {
        this.coordOpMethod = coordOpMethod;
        // Keeps the last dot-separated part of the runtime type's full name; for example,
        // "A.B.Foo" gives "Foo".
        CoordOpMethodType = coordOpMethod.GetType().ToString().Split('.').LastOrDefault();

        ParameterVMList = new List<ParameterViewModel>();
        var valueList = coordOpMethod.ParameterValueList;
        var counter = 0;
        // Parameters are matched to values by index only when both lists have the same count; with
        // 3 definitions and 2 values, the list stays empty rather than partly filled.
        if (valueList.Count == coordOpMethod.ParameterList.Count)
        {
            foreach (var parameter in coordOpMethod.ParameterList)
            {
                var value = valueList[counter++];
                ParameterVMList.Add(new ParameterViewModel
                {
                    parameter_name = parameter.parameter_name,
                    parameter_value = value,
                    param_sign_reversal = parameter.param_sign_reversal.ToString()
                });
            }
        }
    }

    #region Coordinate operation

    public string Name => coordOpMethod.coord_op_method_name;

    public int Code => coordOpMethod.coord_op_method_code;

    public string CoordOpMethodType { get; set; }

    /// <summary>
    /// Anything not equal to false is shown as "yes".
    /// </summary>
    public string ReverseOp => coordOpMethod.reverse_op == false ? "no" : "yes";

    public string Example => coordOpMethod.example;

    public string Formula => coordOpMethod.formula;

    #endregion Coordinate operation

    #region View params

    #region Formula

    public List<ParameterViewModel> ParameterVMList { get; }

    public bool IsTransformationMethodDisplayed
    {
        get { return isTransformationMethodDisplayed; }
        set
        {
            isTransformationMethodDisplayed = value;
            RaisePropertyChanged("IsTransformationMethodDisplayed");
        }
    }
    private bool isTransformationMethodDisplayed;

    public ICommand ShowMethodCommand
    {
        get
        {
            if (showMethodCommand == null)
            {
                showMethodCommand = new RelayCommand(
                    param => { ShowTransformationMethod(); },
                    param => true);
            }
            return showMethodCommand;
        }
    }
    private RelayCommand showMethodCommand;
    
    private void ShowTransformationMethod() => IsTransformationMethodDisplayed = !IsTransformationMethodDisplayed;

    #endregion Formula

    #endregion View params
}

public class ParameterViewModel
{
    public string parameter_name { get; set; }
    public string parameter_value { get; set; }
    public string param_sign_reversal { get; set; }
    /// <summary>
    /// CoordinateOperationMethodViewModel never sets this, so it stays null for the entries built
    /// there.
    /// </summary>
    public string UomType { get; set; }
}
