// Stands in for Square.Picasso, UK.CO.Senab.Photoview, Plugin.Settings, the MVVM Light Android helpers (GalaSoft.MvvmLight.Helpers) and SeldavexMVVMLight.Android's ObservableRecyclerAdapter.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Input;
using Android.Content;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GalaSoft.MvvmLight.Helpers;
using StandIn;

namespace Square.Picasso
{
	public interface ICache { }
	public class LruCache : Java.Lang.Object, ICache
	{
		/// <summary>
		/// Entries are never evicted here, so the map grows without limit, unlike Picasso's
		/// LruCache, which drops the least recently used bitmaps once its size limit is reached.
		/// </summary>
		internal readonly Dictionary<string, Bitmap> Map = new Dictionary<string, Bitmap>();
		private protected LruCache() { }
		public LruCache(Context context) { }
		public void Clear() { lock (Map) Map.Clear(); }
	}
	public sealed class NetworkPolicy : Java.Lang.Object
	{
		private NetworkPolicy() { }
		public static NetworkPolicy NoCache { get; } = new NetworkPolicy();
		public static NetworkPolicy NoStore { get; } = new NetworkPolicy();
	}
	public class Picasso : Java.Lang.Object
	{
		static Picasso single;
		internal static readonly HttpClient Http = new HttpClient();
		internal LruCache Cache = new LruCache(null);
		private protected Picasso() { }
		public virtual void Invalidate(string path) { lock (Cache.Map) Cache.Map.Remove(path); }
		public virtual RequestCreator Load(string path) => new RequestCreator(this, path);
		public static Picasso With(Context context) => single ??= new Picasso();
		public class Builder : Java.Lang.Object
		{
			ICache cache;
			private protected Builder() { }
			public Builder(Context context) { }
			/// <summary>
			/// Build here also replaces the instance that With returns, unlike Picasso, where Build
			/// only returns a new instance and the shared one is set through a separate call.
			/// </summary>
			public virtual Picasso Build() => single = new Picasso { Cache = cache as LruCache ?? new LruCache(null) };
			public virtual Builder MemoryCache(ICache memoryCache) { cache = memoryCache; return this; }
		}
	}
	public class RequestCreator : Java.Lang.Object
	{
		readonly Picasso p;
		int w, h;
		bool noCache, noStore;
		private protected RequestCreator() { }
		internal RequestCreator(Picasso p, string path) { this.p = p; Path = path; }
		public string Path { get; }
		/// <summary>
		/// Ignored in this stub, unlike Picasso, which scales the image to fit inside the Resize
		/// bounds and keeps its aspect ratio.
		/// </summary>
		public virtual RequestCreator CenterInside() => this;
		public virtual Bitmap Get()
		{
			if (string.IsNullOrEmpty(Path)) return null;
			Bitmap b = null;
			if (!noCache) lock (p.Cache.Map) p.Cache.Map.TryGetValue(Path, out b);
			if (b == null)
			{
				try
				{
					using var s = Path.StartsWith("http") ? Picasso.Http.GetStreamAsync(Path).GetAwaiter().GetResult()
						: Path.StartsWith("file:///android_asset/") ? Android.Content.Res.AssetManager.Instance.Open(Path.Substring(22))
						: File.Exists(Path.Replace("file://", "")) ? File.OpenRead(Path.Replace("file://", "")) : null;
					b = s == null ? null : BitmapFactory.DecodeStream(s);
				}
				catch (System.Exception) { b = null; }
				if (b != null && !noStore) lock (p.Cache.Map) p.Cache.Map[Path] = b;
			}
			// Scaling always goes to exactly w by h, so the aspect ratio is lost, and it does not
			// depend on CenterInside or OnlyScaleDown.
			return b != null && w > 0 && h > 0 ? Bitmap.CreateScaledBitmap(b, w, h, false) : b;
		}
		public virtual RequestCreator NetworkPolicy(NetworkPolicy policy, params NetworkPolicy[] additional)
		{
			// Here these flags skip reading or writing the in-memory map, whereas in Picasso
			// NetworkPolicy governs the HTTP disk cache and MemoryPolicy governs the memory cache.
			foreach (var x in additional.Append(policy)) { noCache |= x == Square.Picasso.NetworkPolicy.NoCache; noStore |= x == Square.Picasso.NetworkPolicy.NoStore; }
			return this;
		}
		public virtual RequestCreator NoPlaceholder() => this;
		/// <summary>
		/// Ignored here, unlike Picasso, which then never enlarges an image that is smaller than
		/// the Resize target.
		/// </summary>
		public virtual RequestCreator OnlyScaleDown() => this;
		public virtual RequestCreator Resize(int targetWidth, int targetHeight) { w = targetWidth; h = targetHeight; return this; }
	}
	public static class RequestCreatorExtensions
	{
		public static void Into(this RequestCreator rc, ImageView target, Action onSuccess, Action onError) => Task.Run(rc.Get).ContinueWith(t => AndroidHost.Post(() =>
		{
			if (t.Result == null) { onError?.Invoke(); return; }
			target.SetImageBitmap(t.Result);
			target.Source = rc.Path;
			onSuccess?.Invoke();
		}));
	}
}
namespace UK.CO.Senab.Photoview
{
	public class PhotoView : ImageView
	{
		private protected PhotoView() { }
		public virtual PhotoViewAttacher.IOnPhotoTapListener OnPhotoTapListener { get; set; }
		public override bool HasClickHandler => OnPhotoTapListener != null || base.HasClickHandler;
		/// <summary>
		/// The tap is always reported at the centre (0.5, 0.5), unlike PhotoView, which passes
		/// where the tap fell relative to the drawable.
		/// </summary>
		internal override void DoClick() { if (OnPhotoTapListener != null) OnPhotoTapListener.OnPhotoTap(this, 0.5f, 0.5f); else base.DoClick(); }
	}
	public class PhotoViewAttacher : Java.Lang.Object
	{
		private protected PhotoViewAttacher() { }
		public interface IOnPhotoTapListener { void OnPhotoTap(View view, float x, float y); }
	}
}
namespace Plugin.Settings.Abstractions
{
	public interface ISettings
	{
		bool AddOrUpdateValue<T>(string key, T value);
		T GetValueOrDefault<T>(string key, T defaultValue = default);
		void Remove(string key);
	}
}
namespace Plugin.Settings
{
	public static class CrossSettings
	{
		public static Abstractions.ISettings Current { get; } = new Settings();
		sealed class Settings : Abstractions.ISettings
		{
			Dictionary<string, JsonElement> map;
			string loaded;
			static string FilePath => System.IO.Path.Combine(AndroidHost.DataDir, "settings.json");
			Dictionary<string, JsonElement> Map()
			{
				if (loaded != FilePath) { loaded = FilePath; map = File.Exists(loaded) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(loaded)) : new Dictionary<string, JsonElement>(); }
				return map;
			}
			void Save() { Directory.CreateDirectory(AndroidHost.DataDir); File.WriteAllText(FilePath, JsonSerializer.Serialize(map)); }
			public bool AddOrUpdateValue<T>(string key, T value)
			{
				lock (this)
				{
					var e = JsonSerializer.SerializeToElement(value);
					if (Map().TryGetValue(key, out var old) && old.GetRawText() == e.GetRawText()) return false;
					map[key] = e; Save(); return true;
				}
			}
			public T GetValueOrDefault<T>(string key, T defaultValue = default) { lock (this) return Map().TryGetValue(key, out var v) ? v.Deserialize<T>() : defaultValue; }
			public void Remove(string key) { lock (this) if (Map().Remove(key)) Save(); }
		}
	}
}
namespace GalaSoft.MvvmLight.Helpers
{
	public abstract class Binding
	{
		private protected Binding() { }
		internal abstract void Detach();
	}
	sealed class BindingPath
	{
		readonly Expression root;
		readonly List<MemberInfo> members = new List<MemberInfo>();
		readonly List<Action> unsubscribe = new List<Action>();
		readonly Action changed;
		internal BindingPath(Expression body, Action changed)
		{
			var e = body;
			while (e is UnaryExpression u && e.NodeType == ExpressionType.Convert) e = u.Operand;
			while (e is MemberExpression m) { members.Insert(0, m.Member); e = m.Expression; }
			root = e;
			this.changed = changed;
		}
		internal static object Get(MemberInfo m, object o) => m is PropertyInfo p ? p.GetValue(o) : ((FieldInfo)m).GetValue(o);
		internal static void Set(MemberInfo m, object o, object v) { if (m is PropertyInfo p) p.SetValue(o, v); else ((FieldInfo)m).SetValue(o, v); }
		internal void Clear() { foreach (var u in unsubscribe) u(); unsubscribe.Clear(); }
		internal bool Resolve(bool subscribe, out object owner, out MemberInfo member)
		{
			Clear();
			owner = root == null ? null : root is ConstantExpression c ? c.Value : Expression.Lambda(root).Compile().DynamicInvoke();
			member = null;
			for (int i = 0; i < members.Count; i++)
			{
				member = members[i];
				if (owner == null && root != null) return false;
				if (subscribe && owner is INotifyPropertyChanged npc && changed != null)
				{
					var name = member.Name;
					PropertyChangedEventHandler h = (s, a) => { if (string.IsNullOrEmpty(a.PropertyName) || a.PropertyName == name) changed(); };
					npc.PropertyChanged += h;
					unsubscribe.Add(() => npc.PropertyChanged -= h);
				}
				if (i < members.Count - 1) owner = Get(member, owner);
			}
			return member != null;
		}
	}
	public class Binding<TSource, TTarget> : Binding
	{
		readonly BindingPath src, tgt;
		readonly TSource fallback, nullValue;
		Func<TSource, TTarget> convert;
		Action callback;
		bool updating;
		Action detachTarget;
		private protected Binding() { }
		public Binding(object source, Expression<Func<TSource>> sourcePropertyExpression, object target = default, Expression<Func<TTarget>> targetPropertyExpression = default,
			BindingMode mode = (BindingMode)0, TSource fallbackValue = default, TSource targetNullValue = default)
		{
			fallback = fallbackValue;
			nullValue = targetNullValue;
			src = new BindingPath(sourcePropertyExpression.Body, () => AndroidHost.Run(Update));
			if (targetPropertyExpression != null)
			{
				tgt = new BindingPath(targetPropertyExpression.Body, null);
				if (mode == BindingMode.TwoWay && tgt.Resolve(false, out var o, out var m))
				{
					EventHandler h = (s, e) => UpdateSource();
					if (o is TextView tv && m.Name == "Text") { EventHandler<Android.Text.TextChangedEventArgs> th = (s, e) => h(s, e); tv.TextChanged += th; detachTarget = () => tv.TextChanged -= th; }
					else if (o is CompoundButton cb && m.Name == "Checked") { EventHandler<CompoundButton.CheckedChangeEventArgs> ch = (s, e) => h(s, e); cb.CheckedChange += ch; detachTarget = () => cb.CheckedChange -= ch; }
					else if (o is INotifyPropertyChanged npc) { PropertyChangedEventHandler ph = (s, e) => { if (e.PropertyName == m.Name) h(s, e); }; npc.PropertyChanged += ph; detachTarget = () => npc.PropertyChanged -= ph; }
				}
			}
			Update();
		}
		TSource Value()
		{
			if (!src.Resolve(true, out var o, out var m)) return fallback;
			object v;
			try { v = BindingPath.Get(m, o); } catch (System.Exception) { return fallback; }
			return v == null ? nullValue : v is TSource t ? t : (TSource)System.Convert.ChangeType(v, typeof(TSource));
		}
		void Update()
		{
			var v = Value();
			if (tgt != null && tgt.Resolve(false, out var o, out var m) && o != null)
			{
				updating = true;
				try { BindingPath.Set(m, o, convert != null ? convert(v) : v is TTarget t ? t : v == null ? default(TTarget) : typeof(TTarget) == typeof(string) ? (object)v.ToString() : System.Convert.ChangeType(v, typeof(TTarget))); }
				catch (InvalidCastException) when (convert == null) { } // left for the converter that the caller sets next
				finally { updating = false; }
			}
			callback?.Invoke();
		}
		void UpdateSource()
		{
			if (updating || !tgt.Resolve(false, out var o, out var m) || !src.Resolve(true, out var so, out var sm)) return;
			var v = BindingPath.Get(m, o);
			BindingPath.Set(sm, so, v is TSource || v == null ? v : System.Convert.ChangeType(v, typeof(TSource)));
		}
		internal override void Detach() { src.Clear(); detachTarget?.Invoke(); callback = null; }
		public Binding<TSource, TTarget> ConvertSourceToTarget(Func<TSource, TTarget> convert) { this.convert = convert; Update(); return this; }
		public Binding<TSource, TTarget> WhenSourceChanges(Action callback) { this.callback = callback; callback?.Invoke(); return this; }
	}
	public enum BindingMode { Default = 0, OneWay = 1, TwoWay = 3 }
	public class CachingViewHolder : RecyclerView.ViewHolder
	{
		readonly Dictionary<int, View> views = new Dictionary<int, View>();
		readonly Dictionary<object, Binding> bindings = new Dictionary<object, Binding>();
		private protected CachingViewHolder() { }
		public CachingViewHolder(nint javaReference, Android.Runtime.JniHandleOwnership transfer) { }
		public CachingViewHolder(View itemView) : base(itemView) { }
		public TView FindCachedViewById<TView>(int viewId) where TView : View
		{
			if (!views.TryGetValue(viewId, out var v)) views[viewId] = v = ItemView?.FindViewById(viewId);
			return v as TView;
		}
		public void SaveBinding(object key, Binding binding) { if (bindings.TryGetValue(key, out var old) && old != binding) old.Detach(); bindings[key] = binding; }
	}
	public static class Extensions
	{
		public static Binding<TSource, TSource> SetBinding<TSource>(this object source, Expression<Func<TSource>> sourcePropertyExpression, BindingMode mode = (BindingMode)0, TSource fallbackValue = default, TSource targetNullValue = default)
			=> new Binding<TSource, TSource>(source, sourcePropertyExpression, null, null, mode, fallbackValue, targetNullValue);
		public static Binding<TSource, TTarget> SetBinding<TSource, TTarget>(this object source, Expression<Func<TSource>> sourcePropertyExpression, Expression<Func<TTarget>> targetPropertyExpression = default,
			BindingMode mode = (BindingMode)0, TSource fallbackValue = default, TSource targetNullValue = default)
			=> new Binding<TSource, TTarget>(source, sourcePropertyExpression, null, targetPropertyExpression, mode, fallbackValue, targetNullValue);
		public static void SetCommand(this object element, ICommand command)
		{
			if (!(element is View v) || command == null) return;
			v.Enabled = command.CanExecute(null);
			command.CanExecuteChanged += (s, e) => AndroidHost.Run(() => v.Enabled = command.CanExecute(null));
			v.Click += (s, e) => { if (command.CanExecute(null)) command.Execute(null); };
		}
	}
}
namespace SeldavexMVVMLight.Android
{
	public class ObservableRecyclerAdapter<TItem, THolder> : RecyclerView.Adapter where THolder : RecyclerView.ViewHolder
	{
		IList<TItem> data;
		int header;
		public IList<TItem> DataSource
		{
			get => data;
			set
			{
				if (data is INotifyCollectionChanged old) old.CollectionChanged -= Changed;
				data = value;
				if (data is INotifyCollectionChanged now) now.CollectionChanged += Changed;
				NotifyDataSetChanged();
			}
		}
		public Action<THolder, TItem, int> BindViewHolderDelegate { get; set; }
		public int CellLayoutId { get; set; }
		public int HeaderLayoutId { get => header; set { if (header == value) return; header = value; NotifyDataSetChanged(); } }
		public ICommand SelectedCommand { get; set; }
		int Offset => header != 0 ? 1 : 0;
		void Changed(object s, NotifyCollectionChangedEventArgs e) => AndroidHost.Run(NotifyDataSetChanged);
		public override int ItemCount => (data?.Count ?? 0) + Offset;
		public override int GetItemViewType(int position) => position < Offset ? 1 : 0;
		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
		{
			var view = LayoutInflater.From(parent.Context).Inflate(viewType == 1 ? header : CellLayoutId, parent, false);
			if (viewType == 1) return new Header(view);
			var holder = (THolder)Activator.CreateInstance(typeof(THolder), view);
			view.Click += (s, e) =>
			{
				var p = holder.AdapterPosition - Offset;
				if (SelectedCommand != null && p >= 0 && p < data.Count && SelectedCommand.CanExecute(data[p])) SelectedCommand.Execute(data[p]);
			};
			return holder;
		}
		public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
		{
			if (holder is THolder h && position >= Offset) BindViewHolderDelegate?.Invoke(h, data[position - Offset], position - Offset);
		}
		sealed class Header : RecyclerView.ViewHolder { public Header(View v) : base(v) { } }
	}
}
