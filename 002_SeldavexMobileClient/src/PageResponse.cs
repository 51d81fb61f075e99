namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Wraps a paged result returned from the VizPortal API.
    /// </summary>
    /// <typeparam name="TResult">The paged response type.</typeparam>
    public class PageResponse<TResult> where TResult : PageResult
    {
        #region Public

        /// <summary>
        /// Initializes a new instance of the <see cref="PageResponse&lt;TResult&gt;"/> class.
        /// </summary>
        /// <param name="result">The response result.</param>
        public PageResponse(TResult result)
        {
            this.result = result;
        }

        #endregion
        #region Properties
        
        public TResult Result
        {
            get
            {
                return this.result;
            }
        }
        
        #endregion

        #region Private
        private readonly TResult result;
        #endregion
    }
}
