using System;
using System.Globalization;

namespace Seldavex.Mobile.Client.Http.VizPortal
{
    /// <summary>
    /// Holds simple access dates returned from the server for a specified time/object
    /// </summary>
    public class AccessData
    {
        public string ObjectType { get; }

        public int ObjectId { get; }

        public DateTime LastAccessedAt { get; }

        /// <summary>
        /// Both values arrive as strings. A non-numeric id throws FormatException and an id too big
        /// for int throws OverflowException.
        /// </summary>
        public AccessData(string objectType, string objectId, string lastAccessedAt)
        {
            ObjectType = objectType;
            ObjectId = int.Parse(objectId, CultureInfo.InvariantCulture);
            // RoundtripKind keeps the offset or UTC marker of the string, so
            // "2016-03-01T10:00:00Z" parses with Kind Utc.
            LastAccessedAt = DateTime.Parse(lastAccessedAt, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }
    }
}
