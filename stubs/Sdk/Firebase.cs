// Stand-in for the Firebase SDK: analytics events and user properties are logged; remote config
// keeps its defaults, fetches the values that the stand-in server serves from remote-config.json
// beside the program (no file: the fetch fails), and activates them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using StandIn;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableDisabled, UnavailableInvalid, UnavailableMissing, UnavailablePermission, UnavailableUpdaterequired, UnavailableUpdating, UnavailableOther }

    public static class FirebaseApp
    {
        /// <summary>
        /// This always reports Available, whereas the real check depends on the device.
        /// </summary>
        public static DependencyStatus CheckDependencies() => DependencyStatus.Available;
        public static Task FixDependenciesAsync() => Task.CompletedTask;
    }
}

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string text;
        public Parameter(string name, string value) { text = name + "=" + value; }
        public Parameter(string name, long value) { text = name + "=" + value; }
        public Parameter(string name, double value) { text = name + "=" + value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
    }

    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name) => Engine.Log("analytics", name);
        public static void LogEvent(string name, params Parameter[] parameters)
            => Engine.Log("analytics", name + " " + string.Join(" ", parameters.Select(p => p.text)));
        public static void SetUserProperty(string name, string property) => Engine.Log("analytics", "property " + name + "=" + property);
        public static void SetCurrentScreen(string screenName, string screenClass) => Engine.Log("analytics", "screen " + screenName);
    }
}

namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus { Success, Failure, Pending }
    public enum FetchFailureReason { Invalid, Throttled, Error }

    public class ConfigInfo
    {
        public LastFetchStatus LastFetchStatus { get; internal set; } = LastFetchStatus.Pending;
        public FetchFailureReason LastFetchFailureReason { get; internal set; } = FetchFailureReason.Invalid;
    }

    public struct ConfigValue
    {
        internal ConfigValue(string value) { StringValue = value; }
        public string StringValue { get; }
    }

    public static class FirebaseRemoteConfig
    {
        private static Dictionary<string, string> defaults = new Dictionary<string, string>();
        private static Dictionary<string, string> fetched, active = new Dictionary<string, string>();

        /// <summary>The stand-in server's file of values.</summary>
        public static string ServerFile { get; set; } = Path.Combine(AppContext.BaseDirectory, "remote-config.json");

        public static ConfigInfo Info { get; private set; } = new ConfigInfo();

        public static void SetDefaults(IDictionary<string, object> values)
            => defaults = values.ToDictionary(p => p.Key, p => Convert.ToString(p.Value, System.Globalization.CultureInfo.InvariantCulture));

        /// <summary>
        /// The cacheExpiration argument is ignored and the file is read at once, with the returned
        /// task already complete, whereas the real fetch goes over the network, honours the cache
        /// expiration and can fail as throttled.
        /// </summary>
        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            Info = new ConfigInfo();
            if (!File.Exists(ServerFile))
            {
                Info.LastFetchStatus = LastFetchStatus.Failure;
                Info.LastFetchFailureReason = FetchFailureReason.Error;
                Engine.Log("remote config", "fetch failed");
                return Task.CompletedTask;
            }
            fetched = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(ServerFile));
            Info.LastFetchStatus = LastFetchStatus.Success;
            Engine.Log("remote config", "fetched " + fetched.Count + " values");
            return Task.CompletedTask;
        }

        public static bool ActivateFetched()
        {
            if (fetched == null) return false;
            active = fetched;
            fetched = null;
            return true;
        }

        public static ConfigValue GetValue(string key)
            => new ConfigValue(active.TryGetValue(key, out string value) ? value : defaults.TryGetValue(key, out string fallback) ? fallback : string.Empty);

        /// <summary>The driver's reset: nothing fetched or activated.</summary>
        public static void Reset()
        {
            defaults = new Dictionary<string, string>();
            active = new Dictionary<string, string>();
            fetched = null;
            Info = new ConfigInfo();
        }
    }
}
