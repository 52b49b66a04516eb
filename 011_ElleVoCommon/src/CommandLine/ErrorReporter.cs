/*
 * A callback that receives a command-line error message as a string.
 */
namespace ElleVo.Common.CommandLine
{
    public delegate void ErrorReporter(string message);
}
