namespace Seldavex.Mobile.Core
{
    /// <summary>
    /// Exception denoting that a connection could not be established because there is already an active connection.
    /// </summary>
    /// <remarks>
    /// iOS-specific extension.
    /// </remarks>
    public class ClientConnectionAlreadyEstablishedException : ClientException
    {
        #region Constructors

        /// <summary>
        /// Both constructors fix the error code to ServerSessionAlreadyEstablished, so callers can
        /// tell this case apart by code as well as by type.
        /// </summary>
        public ClientConnectionAlreadyEstablishedException()
            : base(ClientErrorCode.ServerSessionAlreadyEstablished)
        {
        }

        public ClientConnectionAlreadyEstablishedException(string message)
            : base(message, ClientErrorCode.ServerSessionAlreadyEstablished)
        {
        }

        #endregion
    }
}
