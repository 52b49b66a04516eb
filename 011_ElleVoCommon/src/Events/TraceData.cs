/*
 * Plain container that pairs a category string with a message string; both properties are freely
 * settable.
 */
namespace ElleVo.Common.Events
{
    public class TraceData
    {
        public string Category { get; set; }
        public string Message { get; set; }
    }
}
