/*
 * Describes one filter condition on comments as a field, an operator and a value. The date
 * overloads convert to UTC and store the value as a formatted string rather than as a date.
 */
using System;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client
{
	public class CommentsFilterClause
	{

		/// <summary>
		/// This gives UTC time with exactly three fractional-second digits and a literal Z suffix.
		/// </summary>
		public const string SeldavexServerDateTimeFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'";

		public FieldIdentifier Field { get; }
		public Operator Operator { get; }
		public object Value { get; }

		public CommentsFilterClause(FieldIdentifier field, Operator op, object val)
		{
			Field = field;
			Operator = op;
			Value = val;
		}

		public CommentsFilterClause(FieldIdentifier field, Operator op, DateTime val)
		{
			Field = field;
			Operator = op;
			// ToUniversalTime treats a DateTime of Unspecified kind as local time before
			// converting.
			Value = val.ToUniversalTime().ToString(SeldavexServerDateTimeFormat);
		}

		public CommentsFilterClause(FieldIdentifier field, Operator op, DateTimeOffset val)
		{
			Field = field;
			Operator = op;
			Value = val.UtcDateTime.ToString(SeldavexServerDateTimeFormat);
		}
	}
}
