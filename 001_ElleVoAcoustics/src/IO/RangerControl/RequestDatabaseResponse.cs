/*
 * Wraps the reply to a database request and marks it Ok without inspecting its text.
 */
namespace ElleVo.Acoustics.IO.RangerControl
{
    using System;

    public class RequestDatabaseResponse : RangerResponse
    {
        public RequestDatabaseResponse(string response, TimeSpan systemTime) : base(response, systemTime)
        {
            this.ResponeState = ResponeState.Ok;
        }
    }    
}
