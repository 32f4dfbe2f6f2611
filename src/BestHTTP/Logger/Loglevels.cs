namespace BestHTTP.Logger
{
    using System;

    /// <summary>
    /// Defines logging levels.
    /// </summary>
    public enum Loglevels
    {
        /// <summary>
        /// No restrictions.
        /// </summary>
        All,
        /// <summary>
        /// No Warning/Error/Exception.
        /// </summary>
        Information,
        /// <summary>
        /// No Error/Exception.
        /// </summary>
        Warning,
        /// <summary>
        /// No Exception.
        /// </summary>
        Error,
        /// <summary>
        /// Only Exceptions.
        /// </summary>
        Exception,
        /// <summary>
        /// no logging.
        /// </summary>
        None
    }
}
