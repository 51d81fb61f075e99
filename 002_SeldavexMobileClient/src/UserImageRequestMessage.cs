/*
 * Carries a non-null user to a request visitor, which picks its handling through the Visit
 * overload for this type.
 */
namespace Seldavex.Mobile.Client
{
    using System;

    public class UserImageRequestMessage : IRequestMessage
    {
        public UserImageRequestMessage(Domain.User user)
        {
            if(null == user)
            {
                throw new ArgumentNullException(nameof(user));
            }

            this.User = user;
        }

        public Domain.User User
        {
            get;
        }

        #region IRequestMessage

        public TResult Accept<TResult>(IRequestMessageVisitor<TResult> visitor)
        {
            // This is double dispatch: the static type of this selects the visitor's overload.
            return visitor.Visit(this);
        }
        #endregion
    }
}
