namespace SolbeTro
{
    /// <summary>
    /// Success is 0, so a default LoginResult reads as Success.
    /// </summary>
    public enum LoginResult
    {
        /// <summary>
        /// Successful login
        /// </summary>
        Success,
        /// <summary>
        /// Invalid username and password combination
        /// </summary>
        Invalid,
        /// <summary>
        /// Currently not available because of network errors
        /// </summary>
        Network,
       
    }
}
