/*
 * The text-input counterpart of DataField<T>. SetString keeps the raw string for GetString and
 * converts it with the supplied StringToValue function, and IsValid applies the supplied check to
 * the current Value.
 */
using System;

using ElleVo.Common.Events;
using ElleVo.Common.Interfaces;

namespace ElleVo.Common {
  public class StringField<T> : Field, IStringField<T> {
    public T Value { get; set; }
    string dataString;
    public Func<T, bool> validChecker;

    public override bool IsValid {
      get { return validChecker (Value); }
    }

    public StringField (Func<string, T> function, Func<T, bool> validChecker) {
      StringToValue = function;
      this.validChecker = validChecker;
    }
    
    public Func<string, T> StringToValue { get; set; }

    public override object GetObjectValue () {
      return Value;
    }

    public override void SetString (string dataString) {
      this.dataString = dataString;
      Value = StringToValue (dataString);
    }

    public string GetString () {
      return dataString;
    }

    public T GetValue () {
      return Value;
    }

    /// <summary>
    /// SetValue bypasses the converter, so after it is called GetString may no longer describe
    /// Value, and no ValueChanged event is raised.
    /// </summary>
    public void SetValue (T value) {
      Value = value;
    }

    public override string GetStringValue () {
      return Value == null ? "--" : Value.ToString ();
    }

    public event EventHandler<EventArgs<T>> ValueChanged;

    /// <summary>
    /// An exception from any handler is swallowed. Callers raise this event themselves after they
    /// change Value.
    /// </summary>
    public void NotifyValueChanged (T newValue) {
      var eh = ValueChanged;
      if (eh != null) {
        try {
          eh (this, new EventArgs<T> (newValue));
        } catch {
        }
      }
    }
  }
}
