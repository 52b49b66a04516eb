/*
 * Holds the Innovator ROV decoding settings and saves and restores them as XML. It also turns each
 * split line into an InnovatorDataSentence and publishes that sentence to listeners. Each sentence
 * receives the strategy's current latency and a reference to the same options object, not a copy,
 * so later edits to that object are seen by sentences already published.
 */
using System;
using System.ComponentModel.Composition;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using ElleVo.Common.Units;
using ElleVo.Common.Services;

namespace ElleVo.IO.InnovatorROV
{
  public class InnovatorROVDecodeStrategy : DataSentenceStrategy, IAsciiSplitDecodeDataSentence
  {
    public InnovatorROVDecodeStrategy(IUniqueName parent, string category, Type dataSentenceType)
      : base(parent, category, dataSentenceType)
    {
      InnovatorROVOptions = new InnovatorROVOptions();
    }

    public override XElement ToXElement(XName name)
    {
      var xElement = new XElement(name,
        new XAttribute("Type", GetType().Name),
        new XAttribute("Version", "1.0"));

      xElement.Add(new XElement("Latency", Latency));
      xElement.Add(InnovatorROVOptions.ToXElement("Options"));

      return xElement;
    }

    public override void FromXElement(XElement xElement)
    {
      // A missing Latency element keeps the current value, and a missing Options element leaves
      // the options untouched.
      Latency = (TimeSpan?)xElement.Element("Latency") ?? Latency;
      InnovatorROVOptions.FromXElement(xElement.Element("Options"));
    }

    public TimeSpan Latency { get; internal set; } = TimeSpan.Zero;

    public InnovatorROVOptions InnovatorROVOptions
    {
      get => innovatorROVOptions;
      internal set
      {
        if (value != innovatorROVOptions)
        {
          innovatorROVOptions = value;
        }
      }
    }

    /// <summary>
    /// Always reports success; bad input is rejected before this call, in the device.
    /// </summary>
    public bool Decode(TimeSpan systemTime, string[] split, byte[] data)
    {
      var dataSentence = new InnovatorDataSentence(systemTime, split, InnovatorROVOptions)
      {
        Latency = Latency, 
        Data = data
      };
      
      NotifyNewDataSentence(dataSentence);

      return true;
    }

    public override void Dispose()
    {
    }

    private InnovatorROVOptions innovatorROVOptions;
  }
}
