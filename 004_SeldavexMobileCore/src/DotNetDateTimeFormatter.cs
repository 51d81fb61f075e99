using System;
using System.Globalization;
using Seldavex.Mobile.Resources;

namespace Seldavex.Mobile.Core
{
    /// <summary>
    /// <see cref="IDateTimeFormatter"/> implementation using the .NET framework's <see cref="DateTime.ToString(string)"/> method
    /// to provide simple ("M/dd/yyyy", "h:mm tt", "M/dd/yyyy h:mm tt") date and time formatting in terms of .NET format string
    /// without the relative time formatting behaviors of the more sophisticated NSDateFormatter (iOS) and android.text.format.DateUtils
    /// (Android) implementations.
    /// </summary>
    public class DotNetDateTimeFormatter : IDateTimeFormatter
    {
        /// <summary>
        /// Singleton instance.
        /// </summary>
        public static DotNetDateTimeFormatter Instance = new DotNetDateTimeFormatter();

        /// <summary>
        /// Private constructor for singleton.
        /// </summary>
        private DotNetDateTimeFormatter()
        {
        }

        /// <summary>
        /// Formats the given <see cref="DateTime"/> using .NET format specifiers.
        /// </summary>
        /// <param name="dateTime">The <see cref="DateTime"/> to be formatted.</param>
        /// <param name="dateTemplate">Template indicating whether to format to a date, time, or date and time.</param>
        /// <param name="useRelativeDates"><b>IGNORED IN DOTNET VERSION.</b></param>
        /// <returns>The formatted date and/or time.</returns>
        public string Format(DateTime dateTime, DateTemplate dateTemplate, bool useRelativeDates = true)
        {
            // Strings.Culture wins over CurrentCulture so dates follow the app's resource culture;
            // the same DateTime can read "3/05/2024" or "05/03/2024" depending on it.
            return dateTime.ToString(GetFormatSpecifier(dateTemplate), Strings.Culture ?? CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Simple switch factory method to create a formatter-appropriate format specifier for the
        /// given <see cref="DateTemplate"/>.
        /// </summary>
        /// <param name="dateTemplate">Template indicating whether to format to a date, time, or date and time.</param>
        /// <returns>A .NET date/time format specifier corresponding to the given template.</returns>
        private string GetFormatSpecifier(DateTemplate dateTemplate)
        {
            // Each template maps to a standard single-letter .NET format, so field order and
            // separators come from the culture rather than from a fixed pattern.
            switch (dateTemplate)
            {
                case DateTemplate.ShortDate:
                    return "d";
                case DateTemplate.ShortTime:
                    return "t";
                case DateTemplate.ShortDateTime:
                    return "g";
                case DateTemplate.CommentsDate:
                    return "M";
                // No relative wording exists here, so RelativeDateTime falls back to the same
                // short date and time as ShortDateTime.
                case DateTemplate.RelativeDateTime:
                    return "g";
                default:
                    // Any other template value yields an empty specifier, and DateTime.ToString
                    // treats an empty format like the general "G" pattern rather than throwing.
                    return string.Empty;
            }
        }
    }
}
