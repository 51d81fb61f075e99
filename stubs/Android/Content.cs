// Stands in for Android.Content (+PM, Res), Android.Preferences and Android.Accounts of Mono.Android; preferences and accounts live in files under AndroidHost.DataDir.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Android.OS;
using StandIn;

namespace Android.Content
{
	[Flags] public enum ActivityFlags { ClearTask = 32768, GrantReadUriPermission = 1, NewTask = 268435456 }
	public class ClipboardManager : Java.Lang.Object
	{
		internal static readonly ClipboardManager Instance = new ClipboardManager();
		private protected ClipboardManager() { }
		public ClipData PrimaryClip { get; set; }
	}
	public class ClipData : Java.Lang.Object
	{
		private protected ClipData() { }
		public string Label { get; private set; }
		public string Text { get; private set; }
		public static ClipData NewPlainText(string label, string text) => new ClipData { Label = label, Text = text };
	}
	public sealed class ComponentName : Java.Lang.Object
	{
		private ComponentName() { }
		internal ComponentName(string c) { ClassName = c; }
		public string ClassName { get; }
	}
	public abstract class ContentResolver : Java.Lang.Object
	{
		internal static readonly ContentResolver Instance = new Impl();
		private protected ContentResolver() { }
		sealed class Impl : ContentResolver { }
	}
	public abstract class Context : Java.Lang.Object
	{
		private protected Context() { }
		public const string DownloadService = "download", InputMethodService = "input_method", LayoutInflaterService = "layout_inflater", LocationService = "location", SensorService = "sensor";
		public virtual Java.IO.File GetDir(string name, FileCreationMode mode) => Dir("app_" + name);
		public virtual string GetString(int resId) => AndroidHost.String(resId);
		public virtual object GetSystemService(string name) => name switch
		{
			LayoutInflaterService => Android.Views.LayoutInflater.From(this),
			InputMethodService => Android.Views.InputMethods.InputMethodManager.Instance,
			DownloadService => Android.App.DownloadManager.Instance,
			LocationService => Android.Locations.LocationManager.Instance,
			SensorService => Android.Hardware.SensorManager.Instance,
			"clipboard" => ClipboardManager.Instance,
			_ => null,
		};
		public virtual void StartActivity(Intent intent) => AndroidHost.Host?.StartActivity(this, intent, -1);
		public virtual Context ApplicationContext => (Context)AndroidHost.Application ?? this;
		public virtual Android.Content.Res.AssetManager Assets => Android.Content.Res.AssetManager.Instance;
		public virtual ContentResolver ContentResolver => ContentResolver.Instance;
		/// <summary>
		/// Returns a folder under AndroidHost.DataDir, whereas Android returns the app's cache
		/// folder on external storage.
		/// </summary>
		public virtual Java.IO.File ExternalCacheDir => Dir("cache");
		public virtual Android.Content.PM.PackageManager PackageManager => Android.Content.PM.PackageManager.Instance;
		public virtual string PackageName => AndroidHost.PackageName;
		public virtual Android.Content.Res.Resources Resources => Android.Content.Res.Resources.Instance;
		static Java.IO.File Dir(string name) { var p = Path.Combine(AndroidHost.DataDir, name); Directory.CreateDirectory(p); return new Java.IO.File(p); }
	}
	public class ContextWrapper : Context
	{
		private protected ContextWrapper() { }
		/// <summary>
		/// Returns this object itself, whereas Android's ContextWrapper returns the context it
		/// wraps.
		/// </summary>
		public virtual Context BaseContext => this;
	}
	public enum DialogButtonType { Negative = -2, Positive = -1, Neutral = -3 }
	public class DialogClickEventArgs : EventArgs
	{
		private protected DialogClickEventArgs() { }
		internal DialogClickEventArgs(int which) { Which = which; }
		public int Which { get; }
	}
	public enum FileCreationMode { Private = 0 }
	public interface IDialogInterface { void Cancel(); void Dismiss(); }
	public interface IDialogInterfaceOnCancelListener { void OnCancel(IDialogInterface dialog); }
	public interface IDialogInterfaceOnShowListener { void OnShow(IDialogInterface dialog); }
	public class Intent : Java.Lang.Object
	{
		private protected Intent() { }
		public const string ActionMain = "android.intent.action.MAIN", ActionSend = "android.intent.action.SEND", ActionView = "android.intent.action.VIEW",
			ActionChooser = "android.intent.action.CHOOSER", CategoryBrowsable = "android.intent.category.BROWSABLE", CategoryDefault = "android.intent.category.DEFAULT",
			CategoryLauncher = "android.intent.category.LAUNCHER", ExtraEmail = "android.intent.extra.EMAIL", ExtraStream = "android.intent.extra.STREAM",
			ExtraSubject = "android.intent.extra.SUBJECT", ExtraText = "android.intent.extra.TEXT", ExtraIntent = "android.intent.extra.INTENT", ExtraTitle = "android.intent.extra.TITLE";
		public Intent(string action) { Action = action; }
		public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
		public Intent(Context packageContext, Type type) { Component = type; }
		public Type Component { get; set; }
		public ActivityFlags Flags { get; private set; }
		public string MimeType { get; private set; }
		public string Package { get; private set; }
		public List<string> Categories { get; } = new List<string>();
		public virtual Intent AddCategory(string category) { Categories.Add(category); return this; }
		public virtual Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
		public static Intent CreateChooser(Intent target, string title) => new Intent(ActionChooser).Put(ExtraIntent, target).Put(ExtraTitle, title);
		Intent Put(string name, object value) { (Extras ??= new Bundle()).Map[name] = value; return this; }
		public virtual Intent PutExtra(string name, string value) => Put(name, value);
		public virtual Intent PutExtra(string name, string[] value) => Put(name, value);
		public virtual Intent PutExtra(string name, Android.OS.IParcelable value) => Put(name, value);
		public virtual Intent PutExtra(string name, Java.Lang.ICharSequence value) => Put(name, value?.ToString());
		public virtual Intent PutExtras(Bundle extras) { foreach (var p in extras.Map) Put(p.Key, p.Value); return this; }
		/// <summary>
		/// Always gives a ComponentName, named after the component type or else the action, where
		/// Android returns null when no activity can handle the intent.
		/// </summary>
		public virtual ComponentName ResolveActivity(Android.Content.PM.PackageManager pm) => new ComponentName(Component?.FullName ?? Action);
		public virtual Intent SetAction(string action) { Action = action; return this; }
		public virtual Intent SetData(Android.Net.Uri data) { Data = data; return this; }
		public virtual Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
		public virtual Intent SetPackage(string packageName) { Package = packageName; return this; }
		public virtual Intent SetType(string type) { MimeType = type; return this; }
		public virtual string Action { get; set; }
		public virtual Android.Net.Uri Data { get; set; }
		public virtual Bundle Extras { get; private set; }
		/// <summary>
		/// Gives a space-joined summary of action, component, data, type and extras, not Android's
		/// own Intent text form.
		/// </summary>
		public override string ToString() => string.Join(" ", new[] { Action, Component?.Name, Data?.ToString(), MimeType }.Where(s => s != null))
			+ (Extras == null ? "" : " {" + string.Join(", ", Extras.Map.Select(p => p.Key.Replace("android.intent.extra.", "") + "=" + (p.Value is string[] a ? string.Join(";", a) : p.Value))) + "}");
	}
	public interface ISharedPreferences
	{
		ISharedPreferencesEditor Edit();
		bool GetBoolean(string key, bool defValue);
		string GetString(string key, string defValue);
		bool Contains(string key);
		void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener);
		void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener);
	}
	public interface ISharedPreferencesEditor
	{
		bool Commit();
		void Apply();
		ISharedPreferencesEditor PutBoolean(string key, bool value);
		ISharedPreferencesEditor PutString(string key, string value);
		ISharedPreferencesEditor Remove(string key);
		ISharedPreferencesEditor Clear();
	}
	public interface ISharedPreferencesOnSharedPreferenceChangeListener { void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key); }
	public class OperationApplicationException : Java.Lang.Exception
	{
		private protected OperationApplicationException() { }
		public OperationApplicationException(string message) : base(message) { }
	}

	sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
	{
		static readonly Dictionary<string, SharedPreferences> all = new Dictionary<string, SharedPreferences>();
		readonly string file;
		readonly Dictionary<string, JsonElement> map;
		readonly List<ISharedPreferencesOnSharedPreferenceChangeListener> listeners = new List<ISharedPreferencesOnSharedPreferenceChangeListener>();
		SharedPreferences(string name)
		{
			file = Path.Combine(AndroidHost.DataDir, "shared_prefs", name + ".json");
			map = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)) : new Dictionary<string, JsonElement>();
		}
		internal static SharedPreferences Get(string name) { lock (all) return all.TryGetValue(AndroidHost.DataDir + name, out var p) ? p : all[AndroidHost.DataDir + name] = new SharedPreferences(name); }
		public ISharedPreferencesEditor Edit() => new Editor(this);
		/// <summary>
		/// A stored value of another type makes this and GetString return defValue, where Android
		/// throws ClassCastException.
		/// </summary>
		public bool GetBoolean(string key, bool defValue) { lock (map) return map.TryGetValue(key, out var v) && (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False) ? v.GetBoolean() : defValue; }
		public string GetString(string key, string defValue) { lock (map) return map.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defValue; }
		public bool Contains(string key) { lock (map) return map.ContainsKey(key); }
		/// <summary>
		/// Listeners are held strongly and called on the committing thread; Android holds them
		/// weakly and calls them on the main thread.
		/// </summary>
		public void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener) => listeners.Add(listener);
		public void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener) => listeners.Remove(listener);
		sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
		{
			readonly SharedPreferences p; readonly Dictionary<string, object> changes = new Dictionary<string, object>(); bool clear;
			internal Editor(SharedPreferences p) { this.p = p; }
			public ISharedPreferencesEditor PutBoolean(string key, bool value) { changes[key] = value; return this; }
			public ISharedPreferencesEditor PutString(string key, string value) { changes[key] = value; return this; }
			public ISharedPreferencesEditor Remove(string key) { changes[key] = null; return this; }
			public ISharedPreferencesEditor Clear() { clear = true; return this; }
			/// <summary>
			/// Writes to disk at once on the calling thread, as Commit does; Android's Apply writes
			/// to disk asynchronously.
			/// </summary>
			public void Apply() => Commit();
			public bool Commit()
			{
				var changed = new List<string>();
				lock (p.map)
				{
					// Every key removed by Clear is reported to listeners one by one, which
					// Android does not do.
					if (clear) { changed.AddRange(p.map.Keys); p.map.Clear(); }
					foreach (var c in changes)
					{
						var had = p.map.TryGetValue(c.Key, out var old);
						if (c.Value == null) p.map.Remove(c.Key); else p.map[c.Key] = JsonSerializer.SerializeToElement(c.Value);
						// Removing a key that was absent still notifies listeners here; Android
						// skips such a key.
						if (!had || c.Value == null || old.ToString() != c.Value.ToString() || old.ValueKind == JsonValueKind.String != c.Value is string) changed.Add(c.Key);
					}
					Directory.CreateDirectory(Path.GetDirectoryName(p.file));
					File.WriteAllText(p.file, JsonSerializer.Serialize(p.map));
				}
				foreach (var k in changed.Distinct()) foreach (var l in p.listeners.ToArray()) l.OnSharedPreferenceChanged(p, k);
				// Always true; Android returns false when the disk write fails, while here a
				// failed write throws from File.WriteAllText.
				return true;
			}
		}
	}
}
namespace Android.Content.PM
{
	[Flags] public enum ConfigChanges { Keyboard = 16, KeyboardHidden = 32, Orientation = 128, ScreenSize = 1024 }
	public enum LaunchMode { SingleInstance = 3, SingleTask = 2 }
	public class PackageInfo : Java.Lang.Object
	{
		private protected PackageInfo() { }
		internal PackageInfo(string v) { VersionName = v; }
		public string VersionName { get; set; }
	}
	[Flags] public enum PackageInfoFlags { }
	public abstract class PackageManager : Java.Lang.Object
	{
		internal static readonly PackageManager Instance = new Impl();
		private protected PackageManager() { }
		public abstract PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags);
		sealed class Impl : PackageManager
		{
			/// <summary>
			/// Ignores packageName and flags and always returns the app assembly's three-part
			/// version, or 1.0.0; Android throws NameNotFoundException for an unknown package.
			/// </summary>
			public override PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) => new PackageInfo(AndroidHost.AppAssembly?.GetName().Version?.ToString(3) ?? "1.0.0");
		}
	}
	public enum Permission { Granted = 0, Denied = -1 }
	public enum ScreenOrientation { Portrait = 1 }
}
namespace Android.Content.Res
{
	public sealed class AssetManager : Java.Lang.Object
	{
		internal static readonly AssetManager Instance = new AssetManager();
		private AssetManager() { }
		static string Root => AndroidHost.ResourcesDir == null ? "Assets" : Path.Combine(AndroidHost.ResourcesDir, "..", "Assets");
		public string[] List(string path) { var d = Path.Combine(Root, path); return Directory.Exists(d) ? Directory.GetFileSystemEntries(d).Select(Path.GetFileName).ToArray() : new string[0]; }
		public Stream Open(string fileName) => File.OpenRead(Path.Combine(Root, fileName));
	}
	public class Configuration : Java.Lang.Object
	{
		private protected Configuration() { }
		internal Configuration(Orientation o) { Orientation = o; ScreenLayout = (ScreenLayout)2; }
		public Orientation Orientation { get; set; }
		public ScreenLayout ScreenLayout { get; set; }
	}
	public enum Orientation { Landscape = 2, Portrait = 1, Undefined = 0 }
	public class Resources : Java.Lang.Object
	{
		internal static readonly Resources Instance = new Resources();
		private protected Resources() { }
		/// <summary>
		/// A missing or unparsable resource gives 0 here, where Android throws
		/// Resources.NotFoundException; every dimen unit but px is multiplied by Density, so sp, pt
		/// and mm are not scaled as on Android, and with Density 1 a value of 12dp gives 12.
		/// </summary>
		static int Number(string kind, int id)
		{
			var v = AndroidHost.Value(kind, AndroidHost.ResName(kind == "dimen" ? "Dimension" : "Integer", id) ?? "") ?? "";
			var digits = new string(v.TakeWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
			return double.TryParse(digits, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var d) ? (int)(d * (kind == "dimen" && !v.EndsWith("px") ? DisplayMetricsValue.Density : 1)) : 0;
		}
		public virtual int GetDimensionPixelOffset(int id) => Number("dimen", id);
		/// <summary>
		/// Truncates just like GetDimensionPixelOffset; Android's version rounds and gives at least
		/// 1 for a nonzero size.
		/// </summary>
		public virtual int GetDimensionPixelSize(int id) => Number("dimen", id);
		public virtual int GetInteger(int id) => Number("integer", id);
		public string GetString(int id) => AndroidHost.String(id);
		public virtual Configuration Configuration { get; } = new Configuration(Orientation.Portrait);
		/// <summary>
		/// Fixed at 1080 by 1920 pixels and density 1, whatever the host screen is.
		/// </summary>
		internal static readonly Android.Util.DisplayMetrics DisplayMetricsValue = new Android.Util.DisplayMetrics(1080, 1920, 1f);
		public virtual Android.Util.DisplayMetrics DisplayMetrics => DisplayMetricsValue;
	}
	[Flags] public enum ScreenLayout { SizeLarge = 3, SizeMask = 15, SizeXlarge = 4 }
}
namespace Android.Preferences
{
	public class PreferenceManager : Java.Lang.Object
	{
		private protected PreferenceManager() { }
		public static Android.Content.ISharedPreferences GetDefaultSharedPreferences(Android.Content.Context context) => Android.Content.SharedPreferences.Get(AndroidHost.PackageName + "_preferences");
	}
}
namespace Android.Accounts
{
	public abstract class AbstractAccountAuthenticator : Java.Lang.Object
	{
		private protected AbstractAccountAuthenticator() { }
		public AbstractAccountAuthenticator(Android.Content.Context context) { }
		public abstract Bundle AddAccount(AccountAuthenticatorResponse response, string accountType, string authTokenType, string[] requiredFeatures, Bundle options);
		public abstract Bundle ConfirmCredentials(AccountAuthenticatorResponse response, Account account, Bundle options);
		public abstract Bundle EditProperties(AccountAuthenticatorResponse response, string accountType);
		public virtual Bundle GetAccountRemovalAllowed(AccountAuthenticatorResponse response, Account account) { var b = new Bundle(); b.PutBoolean("booleanResult", true); return b; }
		public abstract Bundle GetAuthToken(AccountAuthenticatorResponse response, Account account, string authTokenType, Bundle options);
		public abstract string GetAuthTokenLabel(string authTokenType);
		public abstract Bundle HasFeatures(AccountAuthenticatorResponse response, Account account, string[] features);
		public abstract Bundle UpdateCredentials(AccountAuthenticatorResponse response, Account account, string authTokenType, Bundle options);
		public IBinder IBinder { get; } = new Binder();
		sealed class Binder : Java.Lang.Object, IBinder { }
	}
	public class Account : Java.Lang.Object
	{
		private protected Account() { }
		public string Name;
		public string Type;
		public Account(string name, string type) { Name = name; Type = type; }
		public override bool Equals(object o) => o is Account a && a.Name == Name && a.Type == Type;
		public override int GetHashCode() => (Name + "\n" + Type).GetHashCode();
	}
	public class AccountAuthenticatorResponse : Java.Lang.Object { private protected AccountAuthenticatorResponse() { } }
	public class AccountManager : Java.Lang.Object
	{
		sealed class Entry { public string Name { get; set; } public string Type { get; set; } public string Password { get; set; } public Dictionary<string, string> Data { get; set; } = new Dictionary<string, string>(); }
		static readonly object gate = new object();
		private protected AccountManager() { }
		static string FilePath => Path.Combine(AndroidHost.DataDir, "accounts.json");
		static List<Entry> Load() => File.Exists(FilePath) ? JsonSerializer.Deserialize<List<Entry>>(File.ReadAllText(FilePath)) : new List<Entry>();
		static T Change<T>(Func<List<Entry>, T> f)
		{
			lock (gate)
			{
				var l = Load(); var r = f(l);
				Directory.CreateDirectory(AndroidHost.DataDir);
				File.WriteAllText(FilePath, JsonSerializer.Serialize(l));
				return r;
			}
		}
		static Entry Find(List<Entry> l, Account a) => l.FirstOrDefault(e => e.Name == a?.Name && e.Type == a?.Type);
		public static AccountManager Get(Android.Content.Context context) => new AccountManager();
		public virtual bool AddAccountExplicitly(Account account, string password, Bundle userdata) => Change(l =>
		{
			if (Find(l, account) != null) return false;
			var e = new Entry { Name = account.Name, Type = account.Type, Password = password };
			if (userdata != null) foreach (var p in userdata.Map) e.Data[p.Key] = p.Value?.ToString();
			l.Add(e);
			return true;
		});
		/// <summary>
		/// A null type matches only accounts stored with a null type, where Android returns every
		/// account.
		/// </summary>
		public virtual Account[] GetAccountsByType(string type) { lock (gate) return Load().Where(e => e.Type == type).Select(e => new Account(e.Name, e.Type)).ToArray(); }
		public virtual string GetUserData(Account account, string key) { lock (gate) { var e = Find(Load(), account); return e != null && e.Data.TryGetValue(key, out var v) ? v : null; } }
		public virtual void SetUserData(Account account, string key, string value) => Change(l => { var e = Find(l, account); if (e != null) { if (value == null) e.Data.Remove(key); else e.Data[key] = value; } return 0; });
		public virtual string GetPassword(Account account) { lock (gate) return Find(Load(), account)?.Password; }
		public virtual void SetPassword(Account account, string password) => Change(l => { var e = Find(l, account); if (e != null) e.Password = password; return 0; });
		public virtual bool RemoveAccountExplicitly(Account account) => Change(l => l.RemoveAll(e => e.Name == account?.Name && e.Type == account?.Type) > 0);
	}
}
