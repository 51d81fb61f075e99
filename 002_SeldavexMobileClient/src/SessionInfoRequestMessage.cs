namespace Seldavex.Mobile.Client
{
    using System;

    /// <summary>
    /// Request to check whether a user session is still valid.
    /// </summary>
    public sealed class SessionInfoRequestMessage : IRequestMessage
    {
        #region IRequestMessage

        public Http.WorkgroupSessionHolder SessionHolder
        {
            get;
            set;
        }

        /// <summary>
        /// Applies the message to a <see cref="IRequestMessageVisitor&lt;&gt;"/>.
        /// </summary>
        /// <returns>Resultant value.</returns>
        /// <param name="visitor">Visitor to apply.</param>
        /// <typeparam name="TResult">Type of resultant value.</typeparam>
        public TResult Accept<TResult>(IRequestMessageVisitor<TResult> visitor)
        {
            return visitor.Visit(this);
        }

        #endregion
    }
}
