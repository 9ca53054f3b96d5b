/* Stand-in for Xamarin.Essentials' Preferences and SecureStorage: a plain stand-in for the device
   that keeps each store as a JSON file in the SR_DATA_DIR folder, read and written at each call. */
using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        const string FileName = "preferences.json";

        public static bool Get(string key, bool defaultValue) => DeviceStore.Read(FileName, key, defaultValue);

        public static string Get(string key, string defaultValue) => DeviceStore.Read(FileName, key, defaultValue);

        public static long Get(string key, long defaultValue) => DeviceStore.Read(FileName, key, defaultValue);

        public static void Set(string key, bool value) => DeviceStore.Write(FileName, key, value);

        public static void Set(string key, string value) => DeviceStore.Write(FileName, key, value);

        public static void Set(string key, long value) => DeviceStore.Write(FileName, key, value);

        public static void Remove(string key) => DeviceStore.Write(FileName, key, null);
    }

    public static class SecureStorage
    {
        /// <summary>
        /// Values sit as plain JSON text in this file, unlike Xamarin.Essentials, which encrypts
        /// them with the platform keystore or keychain.
        /// </summary>
        const string FileName = "securestorage.json";

        public static Task<string> GetAsync(string key) => Task.FromResult(DeviceStore.Read<string>(FileName, key, null));

        public static Task SetAsync(string key, string value)
        {
            DeviceStore.Write(FileName, key, value);
            return Task.CompletedTask;
        }

        public static bool Remove(string key) => DeviceStore.Write(FileName, key, null);
    }

    static class DeviceStore
    {
        static readonly object gate = new object();

        public static T Read<T>(string fileName, string key, T defaultValue)
        {
            lock (gate)
            {
                return Load(fileName).TryGetValue(key, out JToken value) ? value.ToObject<T>() : defaultValue;
            }
        }

        // A null value removes the key; returns whether the key was there.
        public static bool Write(string fileName, string key, object value)
        {
            lock (gate)
            {
                var values = Load(fileName);
                bool found = values.Remove(key);
                if (value != null)
                {
                    values[key] = JToken.FromObject(value);
                }
                File.WriteAllText(PathOf(fileName), values.ToString());
                return found;
            }
        }

        static JObject Load(string fileName)
        {
            string path = PathOf(fileName);
            return File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
        }

        static string PathOf(string fileName)
        {
            string folder = Environment.GetEnvironmentVariable("SR_DATA_DIR");
            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
                    "SustainableRestaurants");
            }
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, fileName);
        }
    }
}
