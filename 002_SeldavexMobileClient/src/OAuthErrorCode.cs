namespace Seldavex.Mobile.Client
{
  /// <summary>
  /// Indicates one the known OAuth errors.
  /// </summary>
  public enum OAuthErrorCode
  {
    /// <summary>
    /// Represents an unspecified error.
    /// </summary>
    Unspecified = 0,
    // Represents a unknown error.
    Unknown = 1, 
    /// <summary>
    /// Represents a disabled error.
    /// </summary>
    Disabled = 2,
    /// <summary>
    /// The numbers are explicit so stored or compared values stay stable. Values 100 and 200 mark
    /// local storage and response parsing failures, not server OAuth errors.
    /// </summary>
    InvalidGrantType = 3,
    InvalidRequest = 4,
    ExceededMaxRefreshTokenCount = 5,
    TokenDisabledSite = 6,
    InvalidRefreshToken = 7,
    LocalStorageFailure = 100,
    InvalidServerResponse = 200,
  }
}
