// Stands in for Java.* and the small Android namespaces (Runtime, OS, Util, Net, Hardware, Opengl, Provider, Locations) of Mono.Android.
using System;
using System.Collections.Generic;
using System.Threading;
using StandIn;

namespace Java.Lang
{
	public class Object : IDisposable
	{
		public Object() { }
		public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
		protected virtual void Dispose(bool disposing) { }
		public static explicit operator string(Object value) => value?.ToString();
		public override string ToString() => base.ToString();
	}
	public interface ICharSequence { }
	public interface IRunnable { void Run(); }
	public class Throwable : System.Exception { private protected Throwable() { } private protected Throwable(string m) : base(m) { } }
	public class Exception : Throwable { private protected Exception() { } private protected Exception(string m) : base(m) { } }
	public class OutOfMemoryError : Throwable { private protected OutOfMemoryError() { } }
	public class Runnable : Object, IRunnable
	{
		readonly Action a;
		private protected Runnable() { }
		public Runnable(Action a) { this.a = a; }
		public void Run() => a?.Invoke();
	}
	public class Runtime : Object
	{
		private protected Runtime() { }
		public static Runtime GetRuntime() => new Runtime();
		/// <summary>
		/// Fixed at 512 MiB (512 shifted left 20 bits), not the runtime's real heap limit;
		/// TotalMemory reports the .NET managed heap.
		/// </summary>
		public long MaxMemory() => 512L << 20;
		public long TotalMemory() => GC.GetTotalMemory(false);
	}
	public sealed class String : Object, ICharSequence
	{
		readonly string s;
		private String() { }
		internal String(string s) { this.s = s; }
		public override string ToString() => s;
	}
	public sealed class StringBuilder : Object
	{
		readonly System.Text.StringBuilder b = new System.Text.StringBuilder();
		public StringBuilder() { }
		public StringBuilder Append(string s) { b.Append(s); return this; }
		public override string ToString() => b.ToString();
	}
}
namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		private protected File() { }
		public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }
		public string AbsolutePath { get; }
		public override string ToString() => AbsolutePath;
	}
}
namespace Java.Interop
{
	[AttributeUsage(AttributeTargets.Method)] public sealed class ExportAttribute : Attribute { }
}
namespace Java.Text
{
	public abstract class DateFormat : Java.Lang.Object
	{
		private protected string pattern;
		private protected DateFormat() { }
		/// <summary>
		/// Only EEEE, EEE, a and quote marks are rewritten, and the rest goes to .NET custom date
		/// formatting in local time as written, so letters whose meaning differs give .NET's
		/// result; EEE, d MMM becomes ddd, d MMM.
		/// </summary>
		public string Format(Java.Util.Date date) => DateTimeOffset.FromUnixTimeMilliseconds(date.Time).LocalDateTime.ToString(
			pattern.Replace("EEEE", "dddd").Replace("EEE", "ddd").Replace("a", "tt").Replace("'", "\""));
	}
	public class SimpleDateFormat : DateFormat
	{
		private protected SimpleDateFormat() { }
		public SimpleDateFormat(string pattern) { this.pattern = pattern; }
	}
}
namespace Java.Util
{
	public class Date : Java.Lang.Object
	{
		private protected Date() { }
		public Date(long milliseconds) { Time = milliseconds; }
		public virtual long Time { get; set; }
	}
	public sealed class Locale : Java.Lang.Object
	{
		private Locale() { }
		public string Country => System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName;
		public static Locale Default => new Locale();
		public string Language => System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
	}
}
namespace Android
{
	public static class Manifest
	{
		public static class Permission
		{
			public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
			public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
		}
	}
	public sealed class Resource
	{
		private Resource() { }
		public sealed class Attribute { private Attribute() { } public const int ProgressBarStyleSmall = 16842873; }
		public sealed class Color { private Color() { } public const int Transparent = 17170445; }
		public sealed class Id { private Id() { } public const int Home = 16908332; }
	}
}
namespace Android.Annotation
{
	[AttributeUsage(AttributeTargets.All)] public sealed class TargetApiAttribute : Attribute { public int Value { get; set; } }
}
namespace Android.Runtime
{
	public static class AndroidEnvironment
	{
		public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;
		public static bool Raise(System.Exception e) { var h = UnhandledExceptionRaiser; h?.Invoke(null, new RaiseThrowableEventArgs(e)); return h != null; }
	}
	public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1 }
	public class RaiseThrowableEventArgs : EventArgs
	{
		private protected RaiseThrowableEventArgs() { }
		internal RaiseThrowableEventArgs(System.Exception e) { Exception = e; }
		public System.Exception Exception { get; }
		public bool Handled { get; set; }
	}
	[AttributeUsage(AttributeTargets.All)] public sealed class RegisterAttribute : Attribute { private RegisterAttribute() { } public RegisterAttribute(string name) { } }
	public static class ResourceIdManager { public static void UpdateIdValues() { } }
}
namespace Android.OS
{
	public static class Build
	{
		/// <summary>
		/// Fixed device values: model StandIn, release 9 and SDK level 28, whatever machine runs
		/// the code.
		/// </summary>
		public static string Model => "StandIn";
		public static class VERSION
		{
			public static string Release => "9";
			public static BuildVersionCodes SdkInt => (BuildVersionCodes)28;
		}
	}
	public enum BuildVersionCodes { Lollipop = 21, M = 23, N = 24 }
	public interface IBinder { }
	public interface IParcelable { }
	public sealed class Bundle : Java.Lang.Object
	{
		internal readonly Dictionary<string, object> Map = new Dictionary<string, object>();
		public Bundle() { }
		public bool ContainsKey(string key) => Map.ContainsKey(key);
		/// <summary>
		/// Returns ToString of any stored value, where Android returns null for a value that is not
		/// a string.
		/// </summary>
		public string GetString(string key) => Map.TryGetValue(key, out var v) ? v?.ToString() : null;
		public void PutBoolean(string key, bool value) => Map[key] = value;
		public void PutString(string key, string value) => Map[key] = value;
		public object Get(string key) => Map.TryGetValue(key, out var v) ? v : null;
		public ICollection<string> KeySet() => Map.Keys;
	}
	public class Handler : Java.Lang.Object
	{
		private protected Handler() { }
		public Handler(Looper looper) { }
		/// <summary>
		/// The looper is ignored; the runnable goes through AndroidHost.Post, which runs it at once
		/// on the calling thread when no MainLoop is set.
		/// </summary>
		public bool Post(Java.Lang.IRunnable r) { AndroidHost.Post(r.Run); return true; }
	}
	public sealed class Looper : Java.Lang.Object
	{
		private Looper() { }
		public static Looper MainLooper { get; } = new Looper();
	}
}
namespace Android.Util
{
	public enum ComplexUnitType { Dip = 1 }
	public class DisplayMetrics : Java.Lang.Object
	{
		private protected DisplayMetrics() { }
		internal DisplayMetrics(int w, int h, float d) { WidthPixels = w; HeightPixels = h; Density = d; }
		public float Density;
		public int HeightPixels;
		public int WidthPixels;
	}
	public interface IAttributeSet { string GetAttributeValue(string ns, string name); }
	public class TypedValue : Java.Lang.Object
	{
		private protected TypedValue() { }
		public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) => unit == ComplexUnitType.Dip ? value * metrics.Density : value;
	}
}
namespace Android.Net
{
	public abstract class Uri : Java.Lang.Object, Android.OS.IParcelable
	{
		private protected Uri() { }
		public static Uri FromFile(Java.IO.File file) => new StringUri(new System.Uri(file.AbsolutePath).AbsoluteUri);
		public static Uri Parse(string uriString) => new StringUri(uriString);
		public abstract string Query { get; }
		public abstract string Scheme { get; }
		public abstract string Host { get; }
		public abstract string Path { get; }
		sealed class StringUri : Uri
		{
			readonly string s; readonly System.Uri u;
			internal StringUri(string s) { this.s = s; System.Uri.TryCreate(s, UriKind.Absolute, out u); }
			public override string ToString() => s;
			public override string Query => u == null || u.Query.Length == 0 ? null : System.Uri.UnescapeDataString(u.Query.Substring(1));
			public override string Scheme => u?.Scheme ?? (s.Contains(':') ? s.Substring(0, s.IndexOf(':')) : null);
			public override string Host => u?.Host;
			/// <summary>
			/// A string that is not an absolute URI is returned whole as the path, and Host is null
			/// for it.
			/// </summary>
			public override string Path => u != null ? System.Uri.UnescapeDataString(u.AbsolutePath) : s;
		}
	}
}
namespace Android.Net.Http
{
	public class SslError : Java.Lang.Object
	{
		private protected SslError() { }
		public virtual string Url { get; }
	}
}
namespace Android.Hardware
{
	public interface ISensorEventListener
	{
		void OnAccuracyChanged(Sensor sensor, SensorStatus accuracy);
		void OnSensorChanged(SensorEvent e);
	}
	public sealed class Sensor : Java.Lang.Object { private Sensor() { } internal Sensor(SensorType t) { Type = t; } public SensorType Type { get; } }
	public enum SensorDelay { Ui = 2 }
	public class SensorEvent : Java.Lang.Object
	{
		private protected SensorEvent() { }
		/// <summary>
		/// Timestamp counts nanoseconds since .NET's year-one epoch (ticks of 100 ns times 100),
		/// not since device boot as on Android.
		/// </summary>
		internal SensorEvent(Sensor s, float[] v) { Sensor = s; Values = v; Timestamp = DateTime.UtcNow.Ticks * 100; }
		public Sensor Sensor { get; }
		public IList<float> Values { get; }
		public long Timestamp { get; }
	}
	public sealed class SensorManager : Java.Lang.Object
	{
		internal static readonly SensorManager Instance = new SensorManager();
		readonly List<(ISensorEventListener l, Sensor s)> listeners = new List<(ISensorEventListener, Sensor)>();
		private SensorManager() { }
		/// <summary>
		/// Always returns a sensor, where Android returns null when the device has none of that
		/// type; the rate in RegisterListener is ignored and events come only from Shake.
		/// </summary>
		public Sensor GetDefaultSensor(SensorType type) => new Sensor(type);
		public bool RegisterListener(ISensorEventListener listener, Sensor sensor, SensorDelay rate) { listeners.Add((listener, sensor)); return true; }
		public void UnregisterListener(ISensorEventListener listener) => listeners.RemoveAll(x => x.l == listener);
		public const float GravityEarth = 9.80665f;
		public static void Shake()
		{
			foreach (var (l, s) in Instance.listeners.ToArray())
				for (int i = 0; i < 6; i++) l.OnSensorChanged(new SensorEvent(s, new[] { i % 2 == 0 ? 40f : -40f, 0f, GravityEarth }));
		}
	}
	public enum SensorStatus { }
	public enum SensorType { Accelerometer = 1 }
}
namespace Android.Locations
{
	public class LocationManager : Java.Lang.Object
	{
		private protected LocationManager() { }
		internal static readonly LocationManager Instance = new LocationManager();
		public const string GpsProvider = "gps";
		public const string NetworkProvider = "network";
		/// <summary>
		/// Always false, so every provider reads as disabled.
		/// </summary>
		public virtual bool IsProviderEnabled(string provider) => false;
	}
}
namespace Android.Provider
{
	public static class Settings
	{
		public static class Secure
		{
			public const string AndroidId = "android_id";
			public static string GetString(Android.Content.ContentResolver resolver, string name) => name == AndroidId ? "5eed0000standin" : null;
		}
	}
}
namespace Android.Opengl
{
	public class EGL14 : Java.Lang.Object
	{
		private protected EGL14() { }
		public const int EglColorBufferType = 12351, EglContextClientVersion = 12440, EglDefaultDisplay = 0, EglHeight = 12374, EglLevel = 12329, EglNone = 12344,
			EglOpenglEs2Bit = 4, EglPbufferBit = 1, EglRenderableType = 12352, EglRgbBuffer = 12430, EglSurfaceType = 12339, EglWidth = 12375;
		public static bool EglChooseConfig(EGLDisplay dpy, int[] attrib_list, int attrib_listOffset, EGLConfig[] configs, int configsOffset, int config_size, int[] num_config, int num_configOffset)
		{
			// Succeeds without a real display and always reports exactly one config.
			if (configs != null && configs.Length > configsOffset) configs[configsOffset] = new EGLConfig();
			if (num_config != null) num_config[num_configOffset] = 1;
			return true;
		}
		public static EGLContext EglCreateContext(EGLDisplay dpy, EGLConfig config, EGLContext share_context, int[] attrib_list, int offset) => new EGLContext();
		public static EGLSurface EglCreatePbufferSurface(EGLDisplay dpy, EGLConfig config, int[] attrib_list, int offset) => new EGLSurface();
		public static bool EglDestroyContext(EGLDisplay dpy, EGLContext ctx) => true;
		public static bool EglDestroySurface(EGLDisplay dpy, EGLSurface surface) => true;
		public static EGLDisplay EglGetDisplay(int displayId) => new EGLDisplay();
		public static bool EglInitialize(EGLDisplay dpy, int[] major, int majorOffset, int[] minor, int minorOffset) => true;
		public static bool EglMakeCurrent(EGLDisplay dpy, EGLSurface draw, EGLSurface read, EGLContext ctx) => true;
		public static bool EglTerminate(EGLDisplay dpy) => true;
		public static EGLContext EglNoContext { get; } = new EGLContext();
		public static EGLSurface EglNoSurface { get; } = new EGLSurface();
	}
	public class EGLConfig : Java.Lang.Object { internal EGLConfig() { } }
	public class EGLContext : Java.Lang.Object { internal EGLContext() { } }
	public class EGLDisplay : Java.Lang.Object { internal EGLDisplay() { } }
	public class EGLSurface : Java.Lang.Object { internal EGLSurface() { } }
	public class GLES10 : Java.Lang.Object
	{
		private protected GLES10() { }
		public const int GlMaxTextureSize = 3379;
		public static void GlGetIntegerv(int pname, int[] @params, int offset) { if (pname == GlMaxTextureSize) @params[offset] = 4096; }
	}
}
namespace Android.Database { internal static class UsingAnchor { } }
namespace Android.Support.V4.Graphics.Drawable { internal static class UsingAnchor { } }
namespace Android.Text.Method { internal static class UsingAnchor { } }
