namespace ElleVo.IO.Ixmebex.Fusion2.Models
{
    /// <summary>
    /// One Fusion 2 JSON message: a method (GET, PUT, RESPONSE, PUBLISH), the resource URI and its
    /// data.
    /// </summary>
    internal class IxmebexMessage
    {
        public IxmebexMessage(string method, string uri, object data = null)
        {
            Method = method;
            URI = uri;
            Data = data;
        }

        public string Method { get; }

        public string URI { get; }

        /// <summary>
        /// The request body, or the reply's JSON token.
        /// </summary>
        public object Data { get; }
    }
}
