/*
 * Builds numbered command messages for the remote magnetic field connection, one method per
 * command kind. Every method takes the next value of a shared counter as MessageId, so ids follow
 * the order in which requests are built, starting at 0. The sender compares this id with the
 * response's id to decide whether a command was answered. Each message sets a single command
 * field, and only three kinds carry arguments: the compensation suffix, the line number and tag,
 * and the logging path.
 */
using ElleVo.NavViewCore.Protobuf.State;

namespace ElleVo.ConnectionService.MagneticFieldConnection.Models;

internal class RequestBuilder
{
    /// <summary>
    /// Post-incremented by every builder method, so the first request has id 0 and the third has id
    /// 2, whatever their kinds.
    /// </summary>
    private int _messagedId = 0;
    
    /// <summary>
    /// The suffix is copied unchanged into the BeginComp command.
    /// </summary>
    public MagneticFieldConnectionRequest CreateBeginCompensationRequest(string suffix)
    {
        return new MagneticFieldConnectionRequest
        {
            MessageId = _messagedId++,
            BeginComp = new MagneticFieldConnectionBeginComp
            {
                Suffix = suffix
            }
        };
    }
    
    public MagneticFieldConnectionRequest CreateEndCompensationRequest()
    {
        return new MagneticFieldConnectionRequest
        {
            MessageId = _messagedId++,
            EndComp = new MagneticFieldConnectionEndComp()
        };
    }
    
    /// <summary>
    /// Line number and tag default to null and are passed on as given.
    /// </summary>
    public MagneticFieldConnectionRequest CreateNewDataFileRequest(
        string? lineNumber = null,
        string? lineTag = null)
    {
        return new MagneticFieldConnectionRequest
        {
            MessageId = _messagedId++,
            NewDataFile = new MagneticFieldConnectionNewDataFile
            {
                LineNumber = lineNumber,
                LineTag = lineTag
            }
        };
    }
    
    /// <summary>
    /// Accepts a null path and passes it on unchanged.
    /// </summary>
    public MagneticFieldConnectionRequest CreateNewLoggingPathRequest(string? path)
    {
        return new MagneticFieldConnectionRequest
        {
            MessageId = _messagedId++,
            NewLoggingPath = new MagneticFieldConnectionNewLoggingPath
            {
                Path = path
            }
        };
    }

    public MagneticFieldConnectionRequest CreateSaveRequest()
    {
        return new MagneticFieldConnectionRequest
        {
            MessageId = _messagedId++,
            Save = new MagneticFieldConnectionSave()
        };
    }

    public MagneticFieldConnectionRequest CreateResetRequest()
    {
        return new MagneticFieldConnectionRequest
        {
            MessageId = _messagedId++,
            Reset = new MagneticFieldConnectionReset()
        };
    }

    public MagneticFieldConnectionRequest CreateStopRequest()
    {
        return new MagneticFieldConnectionRequest
        {
            MessageId = _messagedId++,
            Stop = new MagneticFieldConnectionStop()
        };
    }

    public MagneticFieldConnectionRequest CreateRestartRequest()
    {
        return new MagneticFieldConnectionRequest
        {
            MessageId = _messagedId++,
            Restart = new MagneticFieldConnectionRestart()
        };
    }

    /// <summary>
    /// Carries the same line number and tag that the connection stores for saving the capture.
    /// </summary>
    public MagneticFieldConnectionRequest CreateStartCaptureRequest(
        string? lineNumber = null,
        string? lineTag = null)
    {
        return new MagneticFieldConnectionRequest
        {
            MessageId = _messagedId++,
            StartCapture = new MagneticFieldConnectionStartCapture
            {
                LineNumber = lineNumber,
                LineTag = lineTag
            }
        };
    }
    
    public MagneticFieldConnectionRequest CreateEndCaptureRequest()
    {
        return new MagneticFieldConnectionRequest
        {
            MessageId = _messagedId++,
            EndCapture = new MagneticFieldConnectionEndCapture()
        };
    }
    
    public MagneticFieldConnectionRequest CreateClearCaptureRequest()
    {
        return new MagneticFieldConnectionRequest
        {
            MessageId = _messagedId++,
            ClearCapture = new MagneticFieldConnectionClearCapture()
        };
    }
}
