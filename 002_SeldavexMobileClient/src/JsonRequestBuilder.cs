using System;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json.Linq;


namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Builds up a JSON query for the view data service.
    /// </summary>
    public class JsonRequestBuilder
    {
        /// <summary>
        /// Held as a property so subclasses can place it straight into the request object.
        /// </summary>
        protected readonly JProperty Method;
        /// <summary>
        /// Null until SetPage is called; subclasses skip the "page" parameter while it is null.
        /// </summary>
        protected JObject page;

        /// <summary>
        /// Initializes a new JsonRequestBuilder that will build a request for the named method.
        /// </summary>
        /// <param name="methodName">The name of the server method to be called.</param>
        public JsonRequestBuilder(string methodName)
        {
            if (methodName == null) throw new ArgumentNullException("methodName");

            Method = new JProperty("method", methodName);
        }

        /// <summary>
        /// Sets the cluase to return paginated results determining the start index and item count.
        /// </summary>
        /// <param name="startIndex">The index of the item that should be the first sheet in the results.</param>
        /// <param name="maxItems">The maximum number of items requested.</param>
        public void SetPage(int startIndex, int maxItems)
        {
            // Replaces any earlier page; the values are passed through without range checks.
            page = new JObject(
                new JProperty("startIndex", startIndex),
                new JProperty("maxItems", maxItems));
        }
    }
}
