// Small working replacement for the maker's CodeWriter.Storage library, written from its callers
// here: string key-value storage in a JSON file, and atoms bound to its keys.
namespace CodeWriter.Storage
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using CodeWriter.Async;
    using Newtonsoft.Json;

    public interface IStorage
    {
        bool HasKey(string key);
        string GetString(string key, string defaultValue);
        void SetString(string key, string value);
    }

    /// <summary>
    /// Keeps every key in one JSON file: read when created, written on every set.
    /// </summary>
    public sealed class JsonFileStorage : IStorage
    {
        private readonly string m_path;
        private readonly Dictionary<string, string> m_values;

        public JsonFileStorage(string path)
        {
            m_path = path;
            m_values = File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path))
                : new Dictionary<string, string>();
        }

        public bool HasKey(string key)
        {
            return m_values.ContainsKey(key);
        }

        public string GetString(string key, string defaultValue)
        {
            string value;
            return m_values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public void SetString(string key, string value)
        {
            m_values[key] = value;
            File.WriteAllText(m_path, JsonConvert.SerializeObject(m_values, Formatting.Indented));
        }
    }

    /// <summary>
    /// Atoms that start from the stored value, or the default when the key is absent, and write
    /// each new value back.
    /// </summary>
    public static class AtomStorage
    {
        public static Atom<int> IntValue(IStorage storage, string key, int defaultValue)
        {
            return Value(storage, key, defaultValue, s => int.Parse(s, CultureInfo.InvariantCulture), v => v.ToString(CultureInfo.InvariantCulture));
        }

        public static Atom<string> StringValue(IStorage storage, string key, string defaultValue)
        {
            return Value(storage, key, defaultValue, s => s, v => v);
        }

        public static Atom<string[]> StringArrayValue(IStorage storage, string key, string[] defaultValue)
        {
            return Value(storage, key, defaultValue, JsonConvert.DeserializeObject<string[]>, v => JsonConvert.SerializeObject(v));
        }

        public static Atom<bool> BoolValue(IStorage storage, string key, bool defaultValue)
        {
            return Value(storage, key, defaultValue, bool.Parse, v => v.ToString());
        }

        public static Atom<DateTime> DateTimeValue(IStorage storage, string key, DateTime defaultValue)
        {
            return Value(storage, key, defaultValue, ParseDateTime, StringifyDateTime);
        }

        public static string Stringify(DateTime[] times)
        {
            return JsonConvert.SerializeObject(times.Select(StringifyDateTime).ToArray());
        }

        public static DateTime[] ParseDateTimeArray(string text)
        {
            return JsonConvert.DeserializeObject<string[]>(text).Select(ParseDateTime).ToArray();
        }

        private static Atom<T> Value<T>(IStorage storage, string key, T defaultValue, Func<string, T> parse, Func<T, string> stringify)
        {
            var value = storage.HasKey(key) ? parse(storage.GetString(key, null)) : defaultValue;
            return new Atom<T>(value, v => storage.SetString(key, stringify(v)));
        }

        private static string StringifyDateTime(DateTime time)
        {
            return time.ToString("o", CultureInfo.InvariantCulture);
        }

        private static DateTime ParseDateTime(string text)
        {
            return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }
    }
}
