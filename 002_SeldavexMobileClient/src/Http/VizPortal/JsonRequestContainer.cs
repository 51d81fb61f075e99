/*
 * Pairs a method name with a request message as its parameters.
 */
namespace Seldavex.Mobile.Client.Http.VizPortal
{
    public class JsonRequestContainer
    {
        public string Method { get; set; }
        public IRequestMessage Params { get; set; }
    }
}
