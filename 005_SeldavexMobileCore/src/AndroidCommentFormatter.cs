/*
 * Turns comment text into an Android spannable in which each user mention's character range is
 * marked with a clickable span. The span is drawn in the link color with no underline.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Java.Util;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Core
{
    public static class AndroidCommentFormatter
    {
        #region Public methods

        /// <summary>
        /// Returns a comment as a spannable string builder object.
        /// </summary>
        public static ISpannable GetCommentAsSpannable(string text, IList<UserMention> userMentions)
        {
            var spannable = new SpannableStringBuilder(text);

            // Add each user mention to text
            foreach (var userMention in userMentions ?? Enumerable.Empty<UserMention>())
            {
                // Indices holds the start and end offsets into text. ExclusiveExclusive keeps
                // characters inserted at either edge outside the span. Offsets beyond the text
                // length make SetSpan throw.
                spannable.SetSpan(new NonUnderlinedClickableSpan(), userMention.Indices[0], userMention.Indices[1], SpanTypes.ExclusiveExclusive);
            }

            return spannable;
        }

        #endregion
    }

    public class NonUnderlinedClickableSpan : ClickableSpan
    {
        public override void UpdateDrawState(TextPaint ds)
        {
            // LinkColor is a packed ARGB int, so it is wrapped in a Color before being assigned to
            // the paint.
            ds.Color = new Color(ds.LinkColor);
            ds.UnderlineText = false;
        }

        public override void OnClick(View widget)
        {
        }
    }
}
