namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// A scheme a server address may use.
    /// </summary>
    public enum ServerScheme
    {
        Https,
        Http
    }
}
