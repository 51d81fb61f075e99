namespace Seldavex.Mobile.Core
{
    /// <summary>
    /// The values 1 and 2 give the column counts.
    /// </summary>
    public enum CollectionLayout
    {
        SingleColumn = 1,
        DoubleColumn = 2,
    }

    /// <summary>
    /// Host names for the public and online services, with short and long forms of each.
    /// </summary>
    public static class SeldavexConstants
    {
        public static class Urls
        {
            public const string SeldavexPublicShortUri = "https://public.seldavex.com/";
        }

        public const string SeldavexPublicLongName = "public.seldavexsoftware.com";
        public const string SeldavexPublicShortName = "public.seldavex.com";

        public const string OnlineServerShortName = "online.seldavex.com";
        public const string OnlineServerLongName = "online.seldavexsoftware.com";
        public const string OnlineServerDevName = "online.dev.example";
        public const string OnlineServerVNextName = "online.vnext.example";
        public const string OnlineServerStageName = "online-stage.example";
    }

    //
    // Values for logging levels
    // Note that the order of enums matter for performance of Log Levels 
    // Hence any further changes need to be appended to only the end of the existing enum values
    //
    public enum LogLevel
    {
        All,
        Analytics,
        Trace,
        Debug,
        Info,
        Warn,
        Error,
        Fatal,
        Off,
    }
}
