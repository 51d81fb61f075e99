namespace Seldavex.Mobile.Client
{
	/// <summary>
	/// Enrollment information that specifies the level of caching support needed the device and is returned by the server
	/// if the device is considered valid.
	/// </summary>
	public sealed class EnrollDeviceInfo
	{
		/// <summary>
		/// Values as received from the server. The max-age bounds are null when the server sent
		/// none, and commenting defaults to false.
		/// </summary>
		public bool SheetImageCachingAllowed { get; }
		public int? SheetImageMaxAgeCeiling { get; }
		public int? SheetImageMaxAgeFloor { get; }
		public bool CommentingAllowed { get; }

		public EnrollDeviceInfo(bool sheetImageCachingAllowed, int? sheetImageMaxAgeCeiling = null, int? sheetImageMaxAgeFloor = null, bool commentingAllowed = false)
		{
			this.SheetImageCachingAllowed = sheetImageCachingAllowed;
			this.SheetImageMaxAgeCeiling = sheetImageMaxAgeCeiling;
			this.SheetImageMaxAgeFloor = sheetImageMaxAgeFloor;
			this.CommentingAllowed = commentingAllowed;
		}
	}
}
