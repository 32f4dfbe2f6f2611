namespace BestHTTP.Authentication
{
    /// <summary>
    /// Types of the possible authentication methods of the plugin.
    /// </summary>
    public enum AuthenticationTypes
    {
        /// <summary>
        /// Unknown authentication, the plugin will try to determine the type when needed.
        /// </summary>
        Unknown,

        /// <summary>
        /// The well-known Basic HTTP authentication method.
        /// </summary>
        Basic,

        /// <summary>
        /// The well-known Digest HTTP authentication method. The plugin implements the "Digest Authentication" RFC2617. The support for this is only basic.
        /// </summary>
        Digest
    }
}
