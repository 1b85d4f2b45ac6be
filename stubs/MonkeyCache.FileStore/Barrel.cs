// Stand-in for MonkeyCache.FileStore, which no registry here serves: a file store with one JSON file
// an entry, each with its expiry, in a folder named after the application id, kept across runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace MonkeyCache
{
    [Flags]
    public enum CacheState
    {
        None = 0,
        Expired = 1,
        Active = 2
    }
}

namespace MonkeyCache.FileStore
{
    public class Barrel
    {
        class Entry
        {
            public string Key { get; set; }
            public DateTime ExpirationDate { get; set; }
            public string Data { get; set; }
        }

        static Barrel current;

        public static string ApplicationId { get; set; }

        public static Barrel Current
        {
            get
            {
                if (string.IsNullOrEmpty(ApplicationId))
                    throw new ArgumentException("You must set a ApplicationId for MonkeyCache by using Barrel.ApplicationId.");
                return current ?? (current = new Barrel());
            }
        }

        string Folder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), ApplicationId, "MonkeyCacheFS");

        string PathOf(string key)
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(key));
                return Path.Combine(Folder, BitConverter.ToString(hash).Replace("-", "") + ".json");
            }
        }

        Entry Read(string key)
        {
            var path = PathOf(key);
            return File.Exists(path) ? JsonConvert.DeserializeObject<Entry>(File.ReadAllText(path)) : null;
        }

        public void Add<T>(string key, T data, TimeSpan expireIn)
        {
            Directory.CreateDirectory(Folder);
            var entry = new Entry { Key = key, ExpirationDate = DateTime.UtcNow.Add(expireIn), Data = JsonConvert.SerializeObject(data) };
            File.WriteAllText(PathOf(key), JsonConvert.SerializeObject(entry));
        }

        public T Get<T>(string key)
        {
            var entry = Read(key);
            return entry == null ? default(T) : JsonConvert.DeserializeObject<T>(entry.Data);
        }

        public bool Exists(string key)
        {
            return Read(key) != null;
        }

        /// <summary>
        /// A missing entry counts as expired.
        /// </summary>
        public bool IsExpired(string key)
        {
            var entry = Read(key);
            return entry == null || entry.ExpirationDate < DateTime.UtcNow;
        }

        public void Empty(params string[] key)
        {
            foreach (var k in key)
                File.Delete(PathOf(k));
        }

        public IEnumerable<string> GetKeys(CacheState state = CacheState.Active | CacheState.Expired)
        {
            if (!Directory.Exists(Folder))
                return new List<string>();
            return Directory.GetFiles(Folder, "*.json")
                .Select(f => JsonConvert.DeserializeObject<Entry>(File.ReadAllText(f)))
                .Where(e => state.HasFlag(e.ExpirationDate < DateTime.UtcNow ? CacheState.Expired : CacheState.Active))
                .OrderBy(e => e.Key, StringComparer.Ordinal)
                .Select(e => e.Key)
                .ToList();
        }
    }
}
