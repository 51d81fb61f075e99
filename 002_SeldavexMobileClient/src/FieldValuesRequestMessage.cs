using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Query specific sheet item's field values
    /// </summary>
    public class FieldValuesRequestMessage : IRequestMessage
    {
        private readonly int pageNumber;

        private readonly FieldIdentifier fieldIdentifier;

        private readonly SheetItemSet sheetItemSet;

        private readonly Query countQuery;

        private readonly string labelMatchText;

        private readonly ResourceType resourceType;

        /// <summary>
        /// No argument is validated. A null set or identifier travels on to the visitor unchanged.
        /// </summary>
        public FieldValuesRequestMessage(
            SheetItemSet sheetItemSet, 
            FieldIdentifier fieldIdentifier, 
            int pageNumber, Query countQuery = null, 
            string labelMatchText = null,
            ResourceType resourceType = ResourceType.Unknown)
        {
            this.sheetItemSet = sheetItemSet;
            this.fieldIdentifier = fieldIdentifier;
            this.countQuery = countQuery;
            this.labelMatchText = labelMatchText;
            this.pageNumber = pageNumber;
            this.resourceType = resourceType;
        }

        /// <summary>
        /// Page number to get Field values for.
        /// </summary>
        /// <value>Page number.</value>
        public int PageNumber => this.pageNumber;

        /// <summary>
        /// Field identifier for the sheet item.
        /// </summary>
        /// <value>The field identifier.</value>
        public FieldIdentifier FieldIdentifier => this.fieldIdentifier;

        /// <summary>
        /// Collection of sheet items.
        /// </summary>
        /// <value>The sheet item set.</value>
        public SheetItemSet SheetItemSet => this.sheetItemSet;

        /// <summary>
        /// Query used for counting Field values present in sheet items.
        /// </summary>
        /// <value>The count query.</value>
        public Query CountQuery => this.countQuery;

        /// <summary>
        /// String specifed by user in Filter box
        /// </summary>
        /// <value>The label matching text.</value>
        public string LabelMatchText => this.labelMatchText;

        /// <summary>
        /// the filter type being queried
        /// </summary>
        /// <value>Filter ResourceType</value>
        public ResourceType ResourceType => this.resourceType;

        /// <summary>
        /// Double dispatch, so the visitor picks the overload for this message type.
        /// </summary>
        public TResult Accept<TResult>(IRequestMessageVisitor<TResult> visitor) => visitor.Visit(this);
    }
}
