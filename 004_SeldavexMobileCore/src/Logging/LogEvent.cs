/*
 * Captures one log record and renders it as JSON with short keys. The environment-taking
 * constructors stamp the UTC time and copy context fields from an ILogEnvironment, falling back to
 * BasicLogEnvironment when none is given; the JsonConstructor rebuilds a record from the same
 * short keys. Because the class is a DataContract, Json.NET writes only the DataMember properties,
 * so Level travels as the private LevelString text. AsJson serializes once and caches the result.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Seldavex.Mobile.Core.Logging
{
    [DataContract]
    public sealed class LogEvent
    {
        [DataMember (Name = "ts")]
        public string TimeStamp { get; private set; }

        [DataMember (Name = "tid")]
        public string ThreadId { get; private set; }

        [DataMember (Name = "pid")]
        public int ProcessId { get; private set; }

        [DataMember (Name = "site")]
        public string Site { get; private set; }

        [DataMember (Name = "user")]
        public string Username { get; private set; }

        [DataMember (Name = "sess")]
        public string Session { get; private set; }

        [DataMember (Name = "req")]
        public string Request { get; private set; }

        [DataMember (Name = "cid")]
        public string ComponentId { get; private set; }

        /// <summary>
        /// Not serialized; it is carried through LevelString and restored by StringToLevel.
        /// </summary>
        public LogLevel Level { get; private set; }

        [DataMember (Name = "lvl")]
        private string LevelString { get; set; }

        [DataMember (Name = "k")]
        public string EventName { get; private set; }

        [DataMember (Name = "v")]
        public object EventData { get; private set; }

        public LogEvent (ILogEnvironment environment, string componentId, LogLevel level, string eventName, object eventData)
            : this (DateTimeOffset.UtcNow, environment, componentId, level, eventName, eventData)
        {
        }

        public LogEvent (DateTimeOffset time, ILogEnvironment environment, string componentId, LogLevel level, string eventName, object eventData)
        {
            if (environment == null)
            {
                environment = BasicLogEnvironment.Instance;
            }

            // The time is converted to UTC first, so K renders the offset as +00:00 and every
            // record shares one offset.
            TimeStamp = time.ToUniversalTime ().ToString ("yyyy-MM-dd HH:mm:ss.fffK", CultureInfo.InvariantCulture);
            ThreadId = environment.ThreadId;
            ProcessId = environment.ProcessId;
            Site = environment.Site;
            Username = environment.Username;
            Session = environment.Session;
            Request = environment.Request;

            ComponentId = componentId;
            Level = level;
            // Throws ArgumentOutOfRangeException for All, Analytics and Off, so only Trace through
            // Fatal can be put in a record.
            LevelString = LevelToString (level);
            EventName = eventName;
            EventData = eventData;
        }

        [JsonConstructor]
        public LogEvent (string ts, string tid, int pid, string site, string user, string sess, string req, string cid, string lvl, string k, object v)
        {
            TimeStamp = ts;
            ThreadId = tid;
            ProcessId = pid;
            Site = site;
            Username = user;
            Session = sess;
            Request = req;

            ComponentId = cid;
            LevelString = lvl;
            // An unknown or null lvl throws here, so deserializing a record with any other level
            // text fails.
            Level = StringToLevel (lvl);
            EventName = k;
            EventData = v;
        }

        /// <summary>
        /// Holds the first serialization; later changes to the event are not reflected in AsJson.
        /// </summary>
        private string json;
        public string AsJson { get { return CheckedEventDataAsJson (); } }

        public string CheckedEventDataAsJson ()
        {
            if (json == null)
            {
                var stringJson = JsonConvert.SerializeObject (EventData, Formatting.Indented);

                // The limit counts characters of the indented JSON. For data that serializes to
                // 5000 characters, the first 4000 are kept and EventData itself is replaced with
                // that text, so the output embeds it as a JSON string rather than an object.
                if (stringJson.Length > 4000)
                {
                    stringJson = stringJson.Substring (0, 4000);
                    EventData = stringJson;
                }

                json = JsonConvert.SerializeObject (this);
            }

            return json;
        }

        /// <summary>
        /// Upper-case names are the inverse of StringToLevel; both switches must cover the same
        /// levels.
        /// </summary>
        private static string LevelToString (LogLevel level)
        {
            switch (level)
            {
                case LogLevel.Trace: return "TRACE";
                case LogLevel.Debug: return "DEBUG";
                case LogLevel.Info: return "INFO";
                case LogLevel.Warn: return "WARN";
                case LogLevel.Error: return "ERROR";
                case LogLevel.Fatal: return "FATAL";
                default: throw new ArgumentOutOfRangeException ("level");
            }
        }

        private static LogLevel StringToLevel (string level)
        {
            switch (level)
            {
                case "TRACE": return LogLevel.Trace;
                case "DEBUG": return LogLevel.Debug;
                case "INFO": return LogLevel.Info;
                case "WARN": return LogLevel.Warn;
                case "ERROR": return LogLevel.Error;
                case "FATAL": return LogLevel.Fatal;
                default: throw new ArgumentOutOfRangeException ("level");
            }
        }
    }
}
