// Stands in for the reporting server's query engine: the filter, order and page parameters of its
// list calls ({"operator":"and","clauses":[...]}, [{"field":F,"ascending":B}], {"startIndex":N,"maxItems":M}).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIn.Server
{
	/// <summary>values(item, field) gives an item's values for a field name (which may be null), null for a
	/// field it does not know (such clauses and sort keys are left out); text(item) gives what "matches" searches.</summary>
	public static class Query
	{
		public static JToken Parse(string json)
		{
			if (string.IsNullOrWhiteSpace(json))
				return null;
			using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
				return JToken.ReadFrom(reader);
		}

		public static IEnumerable<T> Where<T>(IEnumerable<T> items, JToken filter, Func<T, string, object[]> values, Func<T, IEnumerable<string>> text) =>
			filter is JObject f ? items.Where(i => Test(i, f, values, text)) : items;

		static bool Test<T>(T item, JObject c, Func<T, string, object[]> values, Func<T, IEnumerable<string>> text)
		{
			var op = ((string)c["operator"])?.ToLowerInvariant();
			if (c["clauses"] is JArray clauses)
				return op == "or" ? clauses.OfType<JObject>().Any(x => Test(item, x, values, text)) : clauses.OfType<JObject>().All(x => Test(item, x, values, text));
			if (op == "matches")
			{
				var q = ((string)c["value"] ?? "").Trim();
				return q.Length == 0 || text(item).Any(t => t != null && t.IndexOf(q, StringComparison.CurrentCultureIgnoreCase) >= 0);
			}
			var field = (string)c["field"];
			var have = values(item, field);
			if (have == null)
				return true;
			var wanted = c["value"] is JArray a ? a.ToList() : new List<JToken> { c["value"] };
			switch (op)
			{
				case "gt": return have.Any(h => Compare(h, wanted[0]) > 0);
				case "gte": return have.Any(h => Compare(h, wanted[0]) >= 0);
				case "lt": return have.Any(h => Compare(h, wanted[0]) < 0);
				case "lte": return have.Any(h => Compare(h, wanted[0]) <= 0);
				default: return have.Any(h => wanted.Any(w => Compare(h, w) == 0));
			}
		}

		static int Compare(object have, JToken want)
		{
			var w = want.Type == JTokenType.Null ? null : want.ToString();
			switch (have)
			{
				case DateTime d: return DateTime.TryParse(w, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var wd) ? d.CompareTo(wd) : 1;
				case int n: return double.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out var wn) ? ((double)n).CompareTo(wn) : 1;
				case bool b: return string.Equals(b ? "true" : "false", w, StringComparison.OrdinalIgnoreCase) ? 0 : 1;
				default: return string.Compare(have?.ToString(), w, StringComparison.CurrentCultureIgnoreCase);
			}
		}

		public static IEnumerable<T> Order<T>(IEnumerable<T> items, JToken order, Func<T, string, object[]> values, params (string field, bool asc)[] byDefault)
		{
			var list = items.ToList();
			var keys = (order as JArray)?.OfType<JObject>().Select(o => ((string)o["field"], (bool?)o["ascending"] ?? true))
				.Where(k => k.Item1 != null && (list.Count == 0 || values(list[0], k.Item1) != null)).ToList();
			IOrderedEnumerable<T> r = null;
			foreach (var (f, asc) in keys != null && keys.Count > 0 ? keys : byDefault.ToList())
			{
				Func<T, object> key = i => values(i, f)?.FirstOrDefault();
				r = r == null ? (asc ? list.OrderBy(key, Cmp) : list.OrderByDescending(key, Cmp)) : (asc ? r.ThenBy(key, Cmp) : r.ThenByDescending(key, Cmp));
			}
			return (IEnumerable<T>)r ?? list;
		}

		static readonly IComparer<object> Cmp = Comparer<object>.Create((a, b) =>
			a is string x && b is string y ? string.Compare(x, y, StringComparison.CurrentCultureIgnoreCase) : Comparer<object>.Default.Compare(a, b));

		/// <summary>The page's totalCount and moreItems; slice gets at most maxItems items from startIndex.</summary>
		public static JObject Page<T>(IEnumerable<T> items, JToken page, out List<T> slice)
		{
			var all = items.ToList();
			var start = Math.Max(0, (int?)page?["startIndex"] ?? 0);
			var max = Math.Max(0, (int?)page?["maxItems"] ?? int.MaxValue);
			slice = all.Skip(start).Take(max).ToList();
			return new JObject { ["totalCount"] = all.Count, ["moreItems"] = start + slice.Count < all.Count };
		}
	}
}
