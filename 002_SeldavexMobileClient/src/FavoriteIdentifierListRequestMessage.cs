namespace Seldavex.Mobile.Client
{
	/// <summary>
	/// A message for requesting the favorite identifier list.
	/// </summary>
	public sealed class FavoriteIdentifierListRequestMessage : IRequestMessage
	{
		/// <summary>
		/// The constructor is private because the message has no data, so the single shared
		/// Singleton instance is used everywhere.
		/// </summary>
		private FavoriteIdentifierListRequestMessage()
		{
		}

		public TResult Accept<TResult>(IRequestMessageVisitor<TResult> visitor)
		{
			return visitor.Visit(this);
		}

		/// <summary>
		/// Declared after the methods, but static field initialization does not depend on where the
		/// field sits among the members.
		/// </summary>
		public static readonly FavoriteIdentifierListRequestMessage Singleton = new FavoriteIdentifierListRequestMessage();
	}
}
