using System;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Carries an OAuth error code and also copies it into Data under "OAuthErrorCode" as its name,
    /// so the code survives where only Data is kept.
    /// </summary>
    public class OAuthFailureException : AuthenticationFailureException
    {
        public OAuthErrorCode OAuthErrorCode { get; }

        /// <summary>
        /// Creates a new instance of the OAuthFailureException class.
        /// </summary>
        /// <param name="errorCode">The OAuthErrrorCode value that described other error information.</param>
        public OAuthFailureException(OAuthErrorCode errorCode = OAuthErrorCode.Unspecified)
        {
            OAuthErrorCode = errorCode;
            SetErrorCodeInExceptionData();
        }

        /// <summary>
        /// Creates a new instance of the OAuthFailureException class.
        /// </summary>
        /// <param name="message">A message that describes the error.</param>
        /// <param name="errorCode">The OAuthErrrorCode value that described other error information.</param>
        public OAuthFailureException(string message, OAuthErrorCode errorCode = OAuthErrorCode.Unspecified) 
            : base(message)
        {
            OAuthErrorCode = errorCode;
            SetErrorCodeInExceptionData();
        }

        /// <summary>
        /// Creates a new instance of the OAuthFailureException class.
        /// </summary>
        /// <param name="message">A message that describes the error.</param>
        /// <param name="innerException">The exception that is the cause of the current exception.</param>
        /// <param name="errorCode">The OAuthErrrorCode value that described other error information.</param>
        public OAuthFailureException(string message, Exception innerException, OAuthErrorCode errorCode = OAuthErrorCode.Unspecified)
            : base(message, innerException)
        {
            OAuthErrorCode = errorCode;
            SetErrorCodeInExceptionData();
        }

        void SetErrorCodeInExceptionData()
        {
            // Each constructor calls this after setting the code, so Data always matches
            // OAuthErrorCode.
            Data["OAuthErrorCode"] = OAuthErrorCode.ToString();
        }

        /// <summary>
        /// True for codes meaning the stored refresh token can no longer be used.
        /// </summary>
        public bool IsInvalidTokenError => OAuthErrorCode == OAuthErrorCode.ExceededMaxRefreshTokenCount
            || OAuthErrorCode == OAuthErrorCode.InvalidRefreshToken
            || OAuthErrorCode == OAuthErrorCode.InvalidRequest;

        /// <summary>
        /// True when OAuth is turned off for the server or for the site.
        /// </summary>
        public bool IsOAuthDisabled => OAuthErrorCode == OAuthErrorCode.Disabled || OAuthErrorCode == OAuthErrorCode.TokenDisabledSite;
    }
}
