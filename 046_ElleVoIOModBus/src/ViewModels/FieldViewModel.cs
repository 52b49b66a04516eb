/*
 * Holds one field's display values as plain auto-properties. The setters raise no change
 * notification, and the string properties stay null until assigned despite their non-nullable
 * type.
 */
using System;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.IO.Modbus.Models;

namespace ElleVo.IO.ModBus.ViewModels;

/// <summary>
///     The presentation model for a single field
/// </summary>
public class FieldViewModel : BindableObject
{
    public string Tag { get; set; } = null!;
    public int Register { get; set; }
    public int Address { get; set; }
    public string ValueType { get; set; } = null!;
    public string Type { get; set; } = null!;
    public string Value { get; set; } = null!;
}
