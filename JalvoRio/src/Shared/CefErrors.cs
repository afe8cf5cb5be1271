namespace JalvoRio.Shared
{
    /// <summary>
    /// Codes found at:
    /// http://src.chromium.org/svn/trunk/deps/third_party/cef/net_error_list.h
    /// </summary>
    public enum CefErrors
    {
        /// <summary>
        /// Values must equal Chromium's net error codes, since incoming failure codes are compared
        /// against these numbers; renumbering a member breaks the match.
        /// </summary>
        Aborted = -3,

        BlockedByClient = -20,

        /// <summary>
        /// A connection attempt failed.
        /// </summary>
        ConnectionFailed = -104,

        /// <summary>
        /// Generic error for "address"/host cannot be found.
        /// </summary>
        NameNotResolved = -105,

        /// <summary>
        /// An operation was attempted when there was no network connection.
        /// </summary>
        InternetDisconnected = -106,

        TunnelConnectionFailed = -111,

        /// <summary>
        /// A connection to the proxy could not be established.
        /// </summary>
        ProxyConnectionFailed = -130,

        MandatoryProxyConfigurationFailed = -131,

        /// <summary>
        /// Gaps between values are expected: only the codes this client reacts to are listed.
        /// </summary>
        UnexpectedProxyAuth = -323
    }
}
