/*
 * Defines the Pan reply types that share one status rule. After the base constructor keeps the raw
 * reply and time, the reply text decides between NoReply and Ok. The subclasses add nothing, so
 * callers tell the replies apart only by their type.
 */
using System;

namespace ElleVo.Acoustics.IO.Pan
{
    /// <summary>
    /// Replies that PanResponseFactory tells apart by their prefix; each is Ok unless the device
    /// reports NO REPLY.
    /// </summary>
    public abstract class PanStatusResponse : PanResponse
    {
        protected PanStatusResponse(string response, TimeSpan systemTime) : base(response, systemTime)
        {
            // The check is an ordinal, case-sensitive search anywhere in the text. So "no reply"
            // in lower case, or any other text, still counts as Ok.
            ResponeState = response.Contains("NO REPLY") ? ResponeState.NoReply : ResponeState.Ok;
        }
    }

    /// <summary>
    /// Like every class below, this one only passes its arguments to the shared base, which gives
    /// each command a distinct type.
    /// </summary>
    public class RollPitchResponse : PanStatusResponse
    {
        public RollPitchResponse(string response, TimeSpan systemTime) : base(response, systemTime) { }
    }

    public class HeadingRollPitchResponse : PanStatusResponse
    {
        public HeadingRollPitchResponse(string response, TimeSpan systemTime) : base(response, systemTime) { }
    }

    public class BatteryCheckResponse : PanStatusResponse
    {
        public BatteryCheckResponse(string response, TimeSpan systemTime) : base(response, systemTime) { }
    }

    public class TransponderStatusResponse : PanStatusResponse
    {
        public TransponderStatusResponse(string response, TimeSpan systemTime) : base(response, systemTime) { }
    }

    /// <summary>
    /// Disable replies also read Ok unless NO REPLY appears; no other outcome is recognised.
    /// </summary>
    public class DisableResponse : PanStatusResponse
    {
        public DisableResponse(string response, TimeSpan systemTime) : base(response, systemTime) { }
    }

    public class ResetDefaultStatusResponse : PanStatusResponse
    {
        public ResetDefaultStatusResponse(string response, TimeSpan systemTime) : base(response, systemTime) { }
    }

    public class SelectiveEnableCIFResponse : PanStatusResponse
    {
        public SelectiveEnableCIFResponse(string response, TimeSpan systemTime) : base(response, systemTime) { }
    }

    public class SelectiveEnableIIFResponse : PanStatusResponse
    {
        public SelectiveEnableIIFResponse(string response, TimeSpan systemTime) : base(response, systemTime) { }
    }

    public class SelectiveEnableUSBLResponse : PanStatusResponse
    {
        public SelectiveEnableUSBLResponse(string response, TimeSpan systemTime) : base(response, systemTime) { }
    }
}
