/*
 * Turns one favorite's id and type string into a numeric identifier and a workbook flag.
 */
using System;

namespace Seldavex.Mobile.Client.Http.VizPortal
{
    public sealed class FavoriteListItem
    {
        public FavoriteListItem(int? objectId, string objectType)
        {
            if (objectType == null)
                throw new ArgumentNullException(nameof(objectType));

            // A null id becomes 0.
            this.Identifier = objectId ?? 0;

            // Only "view" (false) and "workbook" (true) set the flag; any other type, matched
            // case-sensitively, leaves IsWorkbook null.
            switch (objectType)
            {
                case "view":
                    this.IsWorkbook = false;
                    break;
                case "workbook":
                    this.IsWorkbook = true;
                    break;
            }
        }

        public int Identifier { get; }
        public bool? IsWorkbook { get; }
    }
}
