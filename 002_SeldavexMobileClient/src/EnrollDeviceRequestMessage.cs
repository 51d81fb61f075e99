namespace Seldavex.Mobile.Client
{
	/// <summary>
	/// A message for requesting that an iOS device be enrolled with the server,
	/// and specifying the device's screen size and resolution.
	/// </summary>
	public sealed class EnrollDeviceRequestMessage : IRequestMessage
	{
		/// <summary>
		/// Gets the width of the device's screen, in logical pixels.
		/// </summary>
		/// <value>The screenwidth.</value>
		public int Width { get; }

		/// <summary>
		/// Gets the height of the device's screen, in logical pixels.
		/// </summary>
		/// <value>The screenheight.</value>
		public int Height { get; }

		/// <summary>
		/// Gets the device's screen resolution (a.k.a. pixel ratio),
		/// the ratio between logical screen pixels and physical screen pixels.
		/// </summary>
		/// <value>The resolution.</value>
		public int PixelRatio { get; }

		/// <summary>
		/// The values are stored as given without range checks. PixelRatio is an int, so fractional
		/// ratios cannot be expressed.
		/// </summary>
		public EnrollDeviceRequestMessage(int width, int height, int pixelRatio)
		{
			this.Width = width;
			this.Height = height;
			this.PixelRatio = pixelRatio;
		}

		/// <summary>
		/// Double dispatch: the visitor's overload for this message type is chosen at compile time.
		/// </summary>
		public TResult Accept<TResult>(IRequestMessageVisitor<TResult> visitor)
		{
			return visitor.Visit(this);
		}
	}
}
