/*
 * Formats a DateTime for display on Android. Times within the last three days become a relative
 * phrase through DateUtils; anything else becomes an absolute string from a locale-adjusted
 * pattern chosen by DateTemplate. Both paths first convert the value to a UTC-based Java Date, and
 * only the relative path uses the Context.
 */
using System;
using Android.Content;
using Android.Text.Format;
using Java.Text;
using Java.Util;
using Seldavex.Mobile.Resources;
using DateFormat = Android.Text.Format.DateFormat;

namespace Seldavex.Mobile.Core
{
    public class AndroidDateTimeFormatter : IDateTimeFormatter
    {
        private readonly Context context;

        /// <summary>
        /// Threshold below which relative dates are used, in milliseconds.  This value is
        /// equivalent to three days.
        /// </summary>
        private const long RelativeDatesThreshold = 3 * 24 * 60 * 60 * 1000; 

        public AndroidDateTimeFormatter(Context context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            this.context = context;
        }

        public string Format(DateTime dateTime, DateTemplate dateTemplate, bool useRelativeDates = true)
        {
            var date = ConvertDateTimeToJavaDate(dateTime);

            // Example: a time 2 days ago gives about 172,800,000 ms, under the 259,200,000 ms
            // threshold, so it is shown as relative text. A future time gives a negative span and
            // also takes this branch.
            if (useRelativeDates && (DateTime.UtcNow - dateTime.ToUniversalTime()).TotalMilliseconds <= RelativeDatesThreshold)
            {
                return GenerateRelativeDatesString(date, context);
            }

            return GenerateNonRelativeDatesString(date, dateTemplate);
        }

        private static Date ConvertDateTimeToJavaDate(DateTime dateTime)
        {
            return dateTime.ToUniversalTime().ToJavaDate();
        }

        private static string GenerateRelativeDatesString(Date date, Context context)
        {
            // The minimum resolution is one second, and the three-day threshold is passed as the
            // transition resolution, so the same boundary governs both decisions.
            return DateUtils.GetRelativeDateTimeString(context, date.Time, DateUtils.SecondInMillis, RelativeDatesThreshold, default(FormatStyleFlags));
        }

        private static string GenerateNonRelativeDatesString(Date date, DateTemplate dateTemplate)
        {
            var locale = Locale.Default;
            // The skeleton lists only which fields to show. GetBestDateTimePattern orders and
            // punctuates them for the default locale, and j picks a 12- or 24-hour clock by
            // locale.
            var bestPattern = DateFormat.GetBestDateTimePattern(locale,
                                    DateTemplateString(dateTemplate));
            
            return new SimpleDateFormat(bestPattern).Format(date);
        }

        private static string DateTemplateString(DateTemplate template)
        {
            switch (template)
            {
                case DateTemplate.ShortDate:
                    return "yyMMd";

                case DateTemplate.ShortTime:
                    return "j:mm";

                case DateTemplate.ShortDateTime:
                    return "yyMMd j:mm";

                case DateTemplate.ShortDateTimeNoYear:
                    return "MMMd j:mm";

                case DateTemplate.CommentsDate:
                    return "MMMd";

                default:
                    throw new ArgumentOutOfRangeException("template");
            }
        }
    }   
}
