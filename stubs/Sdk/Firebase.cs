// Stand-in for the Firebase SDK (Remote Config, dependency status): the config server is replaced
// by a JSON file of key to value named by the environment variable REMOTE_CONFIG_FILE.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
        UnavailableDisabled,
        UnavailableInvalid,
        UnavailableMissing,
        UnavailablePermission,
        UnavailableUpdaterequired,
        UnavailableUpdating,
        UnavailableOther
    }
}

namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus
    {
        Success,
        Failure,
        Pending
    }

    public enum FetchFailureReason
    {
        Invalid,
        Throttled,
        Error
    }

    public class ConfigInfo
    {
        public LastFetchStatus LastFetchStatus { get; internal set; }
        public FetchFailureReason LastFetchFailureReason { get; internal set; }
        public DateTime FetchTime { get; internal set; }
        public DateTime ThrottledEndTime { get; internal set; }
    }

    public struct ConfigValue
    {
        private readonly string _text;

        internal ConfigValue(string text)
        {
            _text = text;
        }

        public string StringValue => _text ?? "";

        public long LongValue
        {
            get
            {
                if (long.TryParse(StringValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out long value))
                {
                    return value;
                }
                if (StringValue == "true")
                {
                    return 1;
                }
                return (long)DoubleValue;
            }
        }

        public double DoubleValue =>
            double.TryParse(StringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : 0;
    }

    public static class FirebaseRemoteConfig
    {
        private static Dictionary<string, string> _defaults = new Dictionary<string, string>();
        private static Dictionary<string, string> _active = new Dictionary<string, string>();
        private static Dictionary<string, string> _fetched;

        public static ConfigInfo Info { get; private set; } = new ConfigInfo { LastFetchStatus = LastFetchStatus.Pending };

        public static IEnumerable<string> Keys => _defaults.Keys.Union(_active.Keys).ToList();

        public static void SetDefaults(IDictionary<string, object> defaults)
        {
            _defaults = defaults.ToDictionary(pair => pair.Key, pair => pair.Value is bool flag
                ? (flag ? "true" : "false")
                : Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
        }

        public static ConfigValue GetValue(string key)
        {
            if (_active.TryGetValue(key, out string value) || _defaults.TryGetValue(key, out value))
            {
                return new ConfigValue(value);
            }
            return new ConfigValue("");
        }

        public static IEnumerable<string> GetKeysByPrefix(string prefix)
        {
            return Keys.Where(key => key.StartsWith(prefix, StringComparison.Ordinal)).ToList();
        }

        /// <summary>
        /// cacheExpiration is ignored here, and the file is read on every call before returning, so
        /// this stub never reports Throttled. Firebase skips the server fetch while cached values
        /// are younger than cacheExpiration.
        /// </summary>
        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            Dictionary<string, string> values = ReadConfigFile();
            if (values == null)
            {
                Info = new ConfigInfo
                {
                    LastFetchStatus = LastFetchStatus.Failure,
                    LastFetchFailureReason = FetchFailureReason.Error,
                    FetchTime = Info.FetchTime
                };
            }
            else
            {
                _fetched = values;
                Info = new ConfigInfo { LastFetchStatus = LastFetchStatus.Success, FetchTime = DateTime.Now };
            }
            return Task.CompletedTask;
        }

        public static bool ActivateFetched()
        {
            if (_fetched == null)
            {
                return false;
            }
            _active = _fetched;
            _fetched = null;
            return true;
        }

        private static Dictionary<string, string> ReadConfigFile()
        {
            string path = Environment.GetEnvironmentVariable("REMOTE_CONFIG_FILE");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return null;
            }
            try
            {
                using JsonDocument document = JsonDocument.Parse(File.ReadAllText(path));
                return document.RootElement.EnumerateObject().ToDictionary(property => property.Name,
                    property => property.Value.ValueKind == JsonValueKind.String
                        ? property.Value.GetString()
                        : property.Value.GetRawText());
            }
            catch (JsonException)
            {
                return null;
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        internal static void Reset()
        {
            _defaults = new Dictionary<string, string>();
            _active = new Dictionary<string, string>();
            _fetched = null;
            Info = new ConfigInfo { LastFetchStatus = LastFetchStatus.Pending };
        }
    }
}

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static readonly List<string> LoggedEvents = new List<string>();

        public static bool CollectionEnabled { get; private set; }

        public static void SetAnalyticsCollectionEnabled(bool enabled)
        {
            CollectionEnabled = enabled;
        }

        /// <summary>
        /// Events are printed and kept even while CollectionEnabled is false, whereas Firebase
        /// Analytics collects nothing while collection is disabled.
        /// </summary>
        public static void LogEvent(string name)
        {
            Console.WriteLine($"analytics: {name}");
            LoggedEvents.Add(name);
        }

        internal static void Reset()
        {
            LoggedEvents.Clear();
            CollectionEnabled = false;
        }
    }
}
