namespace BestHTTP
{
    /// <summary>
    /// HTTP methods a request can be sent with.
    /// </summary>
    public enum HTTPMethods : byte
    {
        /// <summary>
        /// Backed by byte, so values must stay within 0 to 255.
        /// </summary>
        Get = 0,
        Head = 1,
        Post = 2,
        Put = 3,
        Delete = 4,
        Patch = 5
    }
}
