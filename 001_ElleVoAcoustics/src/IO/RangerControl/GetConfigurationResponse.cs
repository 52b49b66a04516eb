/*
 * Wraps a configuration reply and marks it Ok unconditionally, keeping only the raw text in Data.
 */
namespace ElleVo.Acoustics.IO.RangerControl
{
    using System;

    using ElleVo.Common;

    public class GetConfigurationResponse : RangerResponse
    {
        public GetConfigurationResponse(string response, TimeSpan systemTime) : base(response, systemTime)
        {
            this.ResponeState = ResponeState.Ok;
        }
    }
}
