/*
 * A selectable guidance object that owns a line, created with no nodes; the shared None instance
 * uses the empty Guid as its identity.
 */
using System;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;

namespace ElleVo.Guidance.Models
{
  public class Guidance3DLine : GuidanceObject
  {
    public static Guidance3DLine None = new Guidance3DLine(new UniqueName("None", Guid.Empty));

    public Guidance3DLine(IUniqueName item)
      : base(item)
    {
      this.Line = new Line();
    }

    public override bool IsSelectable { get { return true; } }

    public IGuidanceLine Line { get; }

    protected override void OnDispose()
    {
    }
  }
}
