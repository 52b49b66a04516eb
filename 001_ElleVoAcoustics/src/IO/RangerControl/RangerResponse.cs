/*
 * Wraps one device reply line with its arrival time. Derived types parse the text in their
 * constructors and set ResponeState, leaving it at its default when parsing fails. TimedOut,
 * NoControl and ProtocolError mark an unsuccessful exchange, and RangerResponseFactory chooses the
 * type from the reply's prefix.
 */
namespace ElleVo.Acoustics.IO.RangerControl
{
    using System;

    public abstract class RangerResponse : IRangerMessage
    {
        /// <summary>
        /// Both fields are assigned only in the constructor, so a response never changes its text
        /// or time.
        /// </summary>
        private TimeSpan messageTime;
        private string data;

        public RangerResponse(string response, TimeSpan systemTime)
        {
            data = response;
            messageTime = systemTime;
        }
        
        public TimeSpan MessageTime
        {
            get { return messageTime; }
        }

        public string Data
        {
            get { return data; }
        }

        public ResponeState ResponeState { get; protected set; }        
    }

    public class TimedOut : RangerResponse
    {
        /// <summary>
        /// A timeout has no reply text, so the fixed text "Timed out" and the current system time
        /// are used instead.
        /// </summary>
        public TimedOut() : base("Timed out", Common.Time.TimeController.SystemNow)
        {
            this.ResponeState = ResponeState.TimedOut;
        }
    }

    public class NoControl : RangerResponse
    {
        public NoControl(string response, TimeSpan systemTime) : base(response, systemTime)
        {
            this.ResponeState = ResponeState.NoControl;
        }
    }

    public class ProtocolError : RangerResponse
    {
        public ProtocolError(string response, TimeSpan systemTime) : base(response, systemTime)
        {
            this.ResponeState = ResponeState.Error;
        }
    }

    public static class RangerResponseFactory
    {
        /// <summary>
        /// NoControl and Error are tested before any Application prefix. The first matching prefix
        /// wins, and the text is passed unchanged to the chosen constructor, which does its own
        /// parsing. A null response throws on the first StartsWith.
        /// </summary>
        public static RangerResponse Create(string response, TimeSpan systemTime)
        {
            if (response.StartsWith("NoControl"))
                return new NoControl(response, systemTime);
            if (response.StartsWith("Error"))
                return new ProtocolError(response, systemTime);
            if (response.StartsWith("Application,Add"))
                return new AddTransponderResponse(response, systemTime);
            if (response.StartsWith("Application,Control"))
                return new ActivateRemoteControlResponse(response, systemTime);
            if (response.StartsWith("Application,Positioning"))
                return new PositioningResponse(response, systemTime);
            if (response.StartsWith("Application,RequestDatabase"))
                return new RequestDatabaseResponse(response, systemTime);
            if (response.StartsWith("Application,EraseDatabase"))
                return new EraseDatabaseResponse(response, systemTime);
            if (response.StartsWith("Application,Get,Configuration"))
                return new AddTransponderResponse(response, systemTime);
            // TrackRadius has no Set segment, matching the text SetTrackRadius sends.
            if (response.StartsWith("Application,TrackRadius"))
                return new SetTrackRadiusResponse(response, systemTime);
            if (response.StartsWith("Application,Set,SoundVelocity"))
                return new SetSoundVelocityResponse(response, systemTime);
            if (response.StartsWith("Application,Get,SoundVelocity"))
                return new GetSoundVelocityResponse(response, systemTime);
            if (response.StartsWith("Application,Set,Convergence"))
                return new SetConvergenceResponse(response, systemTime);
            if (response.StartsWith("Application,Get,Convergence"))
                return new GetConvergenceResponse(response, systemTime);

            // Unrecognised replies give null, so callers must check the result before passing it
            // to RangerRequest.SetResponse.
            return null;
        }
    }
}
