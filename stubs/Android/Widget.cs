// Stands in for Android.Widget, Android.Graphics (+Drawables) and Android.Text (+Format, Style) of Mono.Android.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;
using StandIn;

namespace Android.Widget
{
	public abstract class AdapterView : ViewGroup
	{
		private protected AdapterView() { }
		private protected AdapterView(Context c) : base(c) { }
		public event EventHandler<ItemClickEventArgs> ItemClick;
		public bool PerformItemClick(int position)
		{
			var v = GetChildAt(position);
			// The id given to handlers is always the position, and the view is the child at that
			// index. On the platform the id comes from the adapter's GetItemId.
			ItemClick?.Invoke(this, new ItemClickEventArgs(this, v, position, position));
			return ItemClick != null;
		}
		public class ItemClickEventArgs : EventArgs
		{
			private protected ItemClickEventArgs() { }
			internal ItemClickEventArgs(AdapterView p, View v, int pos, long id) { Parent = p; View = v; Position = pos; Id = id; }
			public AdapterView Parent { get; }
			public View View { get; }
			public int Position { get; }
			public long Id { get; }
		}
	}
	public class ArrayAdapter<T> : ArrayAdapter
	{
		private protected ArrayAdapter() { }
		public ArrayAdapter(Context context, int resource, int textViewResourceId) : this(context, resource, textViewResourceId, new List<T>()) { }
		public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects) : base(context, resource, textViewResourceId, (IList)objects) { }
		/// <summary>
		/// Add here does not refresh an attached ListView until NotifyDataSetChanged is called. The
		/// platform ArrayAdapter notifies on Add and Clear by default.
		/// </summary>
		public void Add(T item) => items.Add(item);
	}
	public class ArrayAdapter : BaseAdapter
	{
		readonly int resource, textId;
		// The platform copies the given list into its own, so later changes to the caller's list are not seen.
		private protected readonly IList items;
		private protected ArrayAdapter() { }
		private protected ArrayAdapter(Context c, int resource, int textId, IList items) { Context = c; this.resource = resource; this.textId = textId; this.items = new ArrayList(items); }
		public void Clear() => items.Clear();
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var v = convertView ?? LayoutInflater.From(Context).Inflate(resource, parent, false);
			// With textId 0 and a row layout that is not a TextView, the row is left blank here.
			// The platform ArrayAdapter throws IllegalStateException in that case.
			var t = (textId == 0 ? v : v.FindViewById(textId)) as TextView;
			if (t != null) t.Text = items[position]?.ToString();
			return v;
		}
		public Context Context { get; }
		public override int Count => items?.Count ?? 0;
	}
	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
	{
		internal readonly List<ListView> observers = new List<ListView>();
		private protected BaseAdapter() { }
		public abstract View GetView(int position, View convertView, ViewGroup parent);
		public virtual void NotifyDataSetChanged() { foreach (var l in observers.ToArray()) l.Populate(); }
		public abstract int Count { get; }
	}
	public class Button : TextView
	{
		private protected Button() { }
		public Button(Context context) : base(context) { }
	}
	public class CheckBox : CompoundButton
	{
		private protected CheckBox() { }
		public CheckBox(Context context, IAttributeSet attrs, int defStyleAttr) : base(context) { }
		public CheckBox(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context) { }
		public CheckBox(Context context) : base(context) { }
		public CheckBox(Context context, IAttributeSet attrs) : base(context) { }
		protected CheckBox(nint javaReference, Android.Runtime.JniHandleOwnership transfer) { }
	}
	public abstract class CompoundButton : Button
	{
		bool isChecked;
		private protected CompoundButton() { }
		private protected CompoundButton(Context c) : base(c) { }
		public event EventHandler<CheckedChangeEventArgs> CheckedChange;
		public virtual void SetButtonDrawable(int resId) { }
		public virtual void SetButtonDrawable(Drawable drawable) { }
		public virtual bool Checked
		{
			get => isChecked;
			set { if (isChecked == value) return; isChecked = value; CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value)); }
		}
		internal override void DoClick() { Checked = !Checked; base.DoClick(); }
		public override bool HasClickHandler => true;
		public class CheckedChangeEventArgs : EventArgs
		{
			private protected CheckedChangeEventArgs() { }
			internal CheckedChangeEventArgs(bool c) { IsChecked = c; }
			public bool IsChecked { get; }
		}
	}
	public class EditText : TextView
	{
		private protected EditText() { }
		public EditText(Context context) : base(context) { }
		public virtual void SetSelection(int start, int stop) { SelectionStart = start; SelectionEnd = stop; }
		public virtual void SetSelection(int index) => SetSelection(index, index);
	}
	public class FrameLayout : ViewGroup
	{
		private protected FrameLayout() { }
		public FrameLayout(Context context) : base(context) { }
		public FrameLayout(Context context, IAttributeSet attrs) : base(context) { }
		public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context) { }
		protected FrameLayout(nint javaReference, Android.Runtime.JniHandleOwnership transfer) { }
		internal override ViewGroup.LayoutParams NewParams() => new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
		public new class LayoutParams : MarginLayoutParams
		{
			private protected LayoutParams() { }
			public LayoutParams(int width, int height) : base(width, height) { }
			public GravityFlags Gravity { get; set; }
		}
	}
	public interface IListAdapter
	{
		View GetView(int position, View convertView, ViewGroup parent);
		int Count { get; }
	}
	public class ImageView : View
	{
		private protected ImageView() { }
		private protected ImageView(Context c) : base(c) { }
		public Bitmap Bitmap { get; private set; }
		public Drawable Drawable { get; private set; }
		public int ImageResource { get; private set; }
		public string Source { get; set; }
		public virtual void SetImageBitmap(Bitmap bm) { Bitmap = bm; Drawable = null; ImageResource = 0; Source = bm == null ? null : $"bitmap {bm.Width}x{bm.Height}"; }
		public virtual void SetImageDrawable(Drawable drawable) { Drawable = drawable; Bitmap = null; ImageResource = 0; Source = drawable?.ToString(); }
		public virtual void SetImageResource(int resId) { ImageResource = resId; Bitmap = null; Drawable = null; Source = AndroidHost.ResName("Drawable", resId) ?? AndroidHost.ResName("Mipmap", resId); }
	}
	public class LinearLayout : ViewGroup
	{
		private protected LinearLayout() { }
		public LinearLayout(Context context) : base(context) { }
		public LinearLayout(Context context, IAttributeSet attrs) : base(context) { }
		public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context) { }
		protected LinearLayout(nint javaReference, Android.Runtime.JniHandleOwnership transfer) { }
		internal override ViewGroup.LayoutParams NewParams() => new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
		public new class LayoutParams : MarginLayoutParams
		{
			private protected LayoutParams() { }
			internal LayoutParams(int w, int h) : base(w, h) { }
		}
	}
	public class ListView : AdapterView
	{
		IListAdapter adapter;
		private protected ListView() { }
		internal ListView(Context c) : base(c) { }
		public virtual IListAdapter Adapter
		{
			get => adapter;
			set
			{
				(adapter as BaseAdapter)?.observers.Remove(this);
				adapter = value;
				(adapter as BaseAdapter)?.observers.Add(this);
				Populate();
			}
		}
		internal void Populate()
		{
			RemoveAll();
			// Every item's view is built at once and convertView is always null. The platform
			// creates only the visible rows and recycles them.
			for (int i = 0; adapter != null && i < adapter.Count; i++) AddView(adapter.GetView(i, null, this));
		}
		public virtual Drawable Divider { get; set; }
		public virtual int DividerHeight { get; set; }
	}
	public class ProgressBar : View
	{
		private protected ProgressBar() { }
		public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context) { }
	}
	public class RelativeLayout : ViewGroup { private protected RelativeLayout() { } }
	public class Switch : CompoundButton { private protected Switch() { } }
	public class TextView : View
	{
		string text = "";
		private protected TextView() { }
		protected internal TextView(Context c) : base(c) { }
		public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
		public event EventHandler<TextChangedEventArgs> TextChanged;
		public virtual int Length() => Text.Length;
		public virtual void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom) { }
		public virtual void SetHint(int resid) => Hint = AndroidHost.String(resid);
		public virtual void SetHint(string hint) => Hint = hint;
		public virtual void SetImeActionLabel(string label, Android.Views.InputMethods.ImeAction actionId) { }
		public virtual void SetMaxLines(int maxLines) => MaxLines = maxLines;
		public virtual void SetText(Java.Lang.ICharSequence text, BufferType type) { Formatted = text; Text = text?.ToString(); }
		public virtual void SetText(string text, BufferType type) => Text = text;
		public virtual void SetTextColor(Color color) => TextColor = color;
		public string Hint { get; set; }
		public int MaxLines { get; private set; }
		public Color TextColor { get; private set; }
		public Java.Lang.ICharSequence Formatted { get; private set; }
		public virtual GravityFlags Gravity { get; set; }
		public virtual InputTypes InputType { get; set; }
		public virtual int SelectionEnd { get; private protected set; }
		public virtual int SelectionStart { get; private protected set; }
		public virtual string Text
		{
			get => text;
			set
			{
				var old = text; text = value ?? "";
				SelectionStart = SelectionEnd = text.Length;
				// Setting the same text again raises no events here, while the platform's SetText
				// notifies its text watchers anyway.
				if (old == text) return;
				if (Formatted?.ToString() != text) Formatted = null;
				TextChanged?.Invoke(this, new TextChangedEventArgs(text, 0, old.Length, text.Length));
				AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs());
			}
		}
		public enum BufferType { Normal = 0 }
	}
}
namespace Android.Graphics
{
	public sealed class Bitmap : Java.Lang.Object
	{
		private Bitmap() { }
		internal Bitmap(int w, int h, byte[] bytes) { Width = w; Height = h; Bytes = bytes; }
		public byte[] Bytes { get; }
		/// <summary>
		/// Format and quality are ignored; the bytes the bitmap was decoded from are written back
		/// unchanged.
		/// </summary>
		public bool Compress(CompressFormat format, int quality, Stream stream) { if (Bytes != null) stream.Write(Bytes, 0, Bytes.Length); return true; }
		/// <summary>
		/// Copy, CreateBitmap and CreateScaledBitmap all keep the source's bytes as they are. Only
		/// the reported size changes: the crop origin is ignored and nothing is resampled.
		/// </summary>
		public Bitmap Copy(Config config, bool isMutable) => new Bitmap(Width, Height, Bytes) { config = config };
		public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height) => new Bitmap(width, height, source.Bytes);
		public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool isMutable) => new Bitmap(dstWidth, dstHeight, src.Bytes);
		Config config;
		public Config GetConfig() => config;
		public int Height { get; }
		public int Width { get; }
		public sealed class CompressFormat : Java.Lang.Object
		{
			private CompressFormat() { }
			public static CompressFormat Png { get; } = new CompressFormat();
		}
		public sealed class Config : Java.Lang.Object
		{
			private Config() { }
			public static Config Rgb565 { get; } = new Config();
		}
	}
	public class BitmapFactory : Java.Lang.Object
	{
		private protected BitmapFactory() { }
		public static Bitmap DecodeFile(string pathName) => DecodeFile(pathName, null);
		public static Bitmap DecodeFile(string pathName, Options opts) { if (!File.Exists(pathName)) return null; using var s = File.OpenRead(pathName); return DecodeStream(s, null, opts); }
		public static Bitmap DecodeStream(Stream stream) => DecodeStream(stream, null, null);
		public static Bitmap DecodeStream(Stream stream, Rect outPadding, Options opts)
		{
			var m = new MemoryStream();
			stream.CopyTo(m);
			var b = m.ToArray();
			var (w, h) = Size(b);
			if (opts != null) { opts.OutWidth = w; opts.OutHeight = h; }
			// InPreferredConfig is ignored, and only width and height are read from a few header
			// layouts. Any other data gives a size of 0 and so null, where the platform decodes
			// the pixels.
			return w <= 0 || opts?.InJustDecodeBounds == true ? null : new Bitmap(w, h, b);
		}
		static (int, int) Size(byte[] b)
		{
			int BE(int i) => b[i] << 8 | b[i + 1];
			if (b.Length > 24 && b[0] == 0x89 && b[1] == 'P') return (BE(16) << 16 | BE(18), BE(20) << 16 | BE(22));
			if (b.Length > 10 && b[0] == 'G' && b[1] == 'I') return (b[6] | b[7] << 8, b[8] | b[9] << 8);
			if (b.Length > 4 && b[0] == 0xFF && b[1] == 0xD8)
				for (int i = 2; i + 9 < b.Length;)
				{
					if (b[i] != 0xFF) { i++; continue; }
					int mk = b[i + 1];
					if (mk >= 0xC0 && mk <= 0xCF && mk != 0xC4 && mk != 0xC8 && mk != 0xCC) return (BE(i + 7), BE(i + 5));
					i += mk == 0xD8 || mk == 0x01 || mk >= 0xD0 && mk <= 0xD7 ? 2 : 2 + BE(i + 2);
				}
			return (0, 0);
		}
		public class Options : Java.Lang.Object
		{
			public bool InJustDecodeBounds;
			public Bitmap.Config InPreferredConfig;
			public int OutHeight;
			public int OutWidth;
		}
	}
	public class Canvas : Java.Lang.Object
	{
		private protected Canvas() { }
		public void Translate(float dx, float dy) { }
	}
	public struct Color
	{
		public Color(int argb) { Argb = argb; }
		public int Argb { get; }
		public static Color White => new Color(-1);
	}
	public class Paint : Java.Lang.Object
	{
		private protected Paint() { }
		public virtual Color Color { get; set; }
	}
	public class Rect : Java.Lang.Object { private protected Rect() { } }
}
namespace Android.Graphics.Drawables
{
	public abstract class Drawable : Java.Lang.Object
	{
		private protected Drawable() { }
		internal static Drawable Of(int id) => new Res(id);
		sealed class Res : Drawable { readonly int id; internal Res(int id) { this.id = id; } public override string ToString() => AndroidHost.ResName("Drawable", id) ?? "drawable " + id; }
		/// <summary>
		/// Draw, SetBounds and SetState do nothing here, and both intrinsic sizes are a fixed 48
		/// whatever the resource.
		/// </summary>
		public virtual void Draw(Canvas canvas) { }
		public void SetBounds(int left, int top, int right, int bottom) { }
		public virtual bool SetState(int[] stateSet) => false;
		public virtual int IntrinsicHeight => 48;
		public virtual int IntrinsicWidth => 48;
	}
}
namespace Android.Text
{
	public class AfterTextChangedEventArgs : EventArgs { internal AfterTextChangedEventArgs() { } }
	public enum FromHtmlOptions { ModeLegacy = 0 }
	public static class Html
	{
		public static ISpannable FromHtml(string source, FromHtmlOptions flags) => FromHtml(source);
		/// <summary>
		/// All tags are stripped and no styling or link spans are produced, unlike the platform's
		/// FromHtml. Only line breaks and paragraph ends survive, as newlines.
		/// </summary>
		public static ISpannable FromHtml(string source) =>
			new SpannableStringBuilder(System.Net.WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(source ?? "", @"<br\s*/?>|</p>", "\n", RegexOptions.IgnoreCase), "<[^>]*>", "")));
	}
	[Flags] public enum InputTypes { ClassText = 1, TextVariationPassword = 128, TextVariationVisiblePassword = 144 }
	public interface ISpannable : Java.Lang.ICharSequence { }
	public class SpannableStringBuilder : Java.Lang.Object, ISpannable
	{
		readonly string s;
		private protected SpannableStringBuilder() { }
		public SpannableStringBuilder(string s) { this.s = s ?? ""; }
		public List<(Java.Lang.Object what, int start, int end)> Spans { get; } = new List<(Java.Lang.Object, int, int)>();
		/// <summary>
		/// The flags are ignored; spans are only recorded for inspection and never affect the text.
		/// </summary>
		public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) => Spans.Add((what, start, end));
		public override string ToString() => s;
	}
	[Flags] public enum SpanTypes { ExclusiveExclusive = 33 }
	public class TextChangedEventArgs : EventArgs
	{
		private protected TextChangedEventArgs() { }
		internal TextChangedEventArgs(string t, int s, int b, int a) { Text = t; Start = s; BeforeCount = b; AfterCount = a; }
		public string Text { get; }
		public int AfterCount { get; }
		public int BeforeCount { get; }
		public int Start { get; }
	}
	public class TextPaint : Paint
	{
		private protected TextPaint() { }
		public int LinkColor;
		public bool UnderlineText { get; set; }
	}
}
namespace Android.Text.Format
{
	public class DateFormat : Java.Lang.Object
	{
		private protected DateFormat() { }
		// The en-US order of the skeleton's fields: month, day, year ("/" between numbers, a space after a named month);
		// "j" is the 12-hour clock with its marker.
		public static string GetBestDateTimePattern(Java.Util.Locale locale, string skeleton) => string.Join(", ", skeleton.Split(' ').Select(p => p.Contains(':')
			? p.Replace("j", "h") + " a"
			: string.Join(p.Contains("MMM") ? " " : "/", "Mdy".Select(f => new string(f, p.Count(c => c == f))).Where(f => f.Length > 0))));
	}
	public class DateUtils : Java.Lang.Object
	{
		private protected DateUtils() { }
		public const long SecondInMillis = 1000L;
		public static string GetRelativeDateTimeString(Context c, long time, long minResolution, long transitionResolution, FormatStyleFlags flags)
		{
			var t = DateTimeOffset.FromUnixTimeMilliseconds(time);
			var d = DateTimeOffset.UtcNow - t;
			// Context, minResolution and flags are ignored, and the output is always English with
			// no singular form, for example "1 minutes ago".
			if (d.TotalMilliseconds > transitionResolution) return t.LocalDateTime.ToString("MMM d, yyyy, h:mm tt", System.Globalization.CultureInfo.InvariantCulture);
			return d.TotalMinutes < 1 ? "0 minutes ago" : d.TotalHours < 1 ? $"{(int)d.TotalMinutes} minutes ago" : d.TotalDays < 1 ? $"{(int)d.TotalHours} hours ago" : $"{(int)d.TotalDays} days ago";
		}
	}
	[Flags] public enum FormatStyleFlags { }
}
namespace Android.Text.Style
{
	public abstract class CharacterStyle : Java.Lang.Object
	{
		private protected CharacterStyle() { }
		public abstract void UpdateDrawState(TextPaint tp);
	}
	public abstract class ClickableSpan : CharacterStyle
	{
		protected ClickableSpan() { }
		public abstract void OnClick(View widget);
		public override void UpdateDrawState(TextPaint ds) { ds.Color = new Color(ds.LinkColor); ds.UnderlineText = true; }
	}
}
