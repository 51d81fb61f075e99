namespace Seldavex.Mobile.Client.Http
{
	/// <summary>
	/// Indicates the type of authentication.
	/// </summary>
	public enum AuthenticationType
	{
		/// <summary>
		/// Represents local authentication.
		/// </summary>
		/// <remarks> always check for local should a new value be added </remarks>
		Local = 0, 
		/// <summary>
		/// Represents SAML authentication.
		/// </summary>
		Saml = 1,
		/// <summary>
		/// Indicates Windows integrated authentication (e.g. kerberos).
		/// </summary>
		WindowsIntegrated = 2,
		/// <summary>
		/// Indicates Site SAML. The server will automatically perform an implicit SAML uassling for the user.
		/// </summary>
		SiteSaml = 3
	}
}
