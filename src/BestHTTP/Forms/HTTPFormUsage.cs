namespace BestHTTP.Forms
{
    /// <summary>
    /// Default Forms' usage types. See the Forms Documentation for more details.
    /// </summary>
    public enum HTTPFormUsage
    {
        /// <summary>
        /// Default form type. It's depends on the availability of a UnityEditor.WWWForm instance. If a WWWForm instance is available, it's the same as the Unity option; otherwise it's the same as UrlEncoded.
        /// </summary>
        Automatic,

        /// <summary>
        /// Same as the application/x-www-form-urlencoded content type. It is a default used by web browsers and old by very widespread.
        /// </summary>
        UrlEncoded,

        /// <summary>
        /// Same as the multipart/form-data. Widely used format to submit files.
        /// </summary>
        Multipart,
        
        /// <summary>
        /// Same as Unity's UnityEditor.WWWForm.
        /// </summary>
        Unity
    }
}
