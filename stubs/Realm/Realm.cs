/* Stand-in for Realm's Realm: objects kept in memory, shared by every instance on the same data
   folder, and saved to realm.json in SR_DATA_DIR (type name -> objects) when a write or a
   transaction ends. */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Realms
{
    public class Realm
    {
        private static readonly Dictionary<string, Dictionary<string, List<RealmObject>>> Files =
            new Dictionary<string, Dictionary<string, List<RealmObject>>>();

        private readonly string _path;
        private readonly Dictionary<string, List<RealmObject>> _objects;

        private Realm(string path, Dictionary<string, List<RealmObject>> objects)
        {
            _path = path;
            _objects = objects;
        }

        public static Realm GetInstance()
        {
            var folder = Environment.GetEnvironmentVariable("SR_DATA_DIR");
            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "SustainableRestaurants");
            }
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, "realm.json");
            lock (Files)
            {
                if (!Files.TryGetValue(path, out var objects))
                {
                    objects = Files[path] = Load(path);
                }
                return new Realm(path, objects);
            }
        }

        private static Dictionary<string, List<RealmObject>> Load(string path)
        {
            var objects = new Dictionary<string, List<RealmObject>>();
            if (File.Exists(path))
            {
                foreach (var entry in JObject.Parse(File.ReadAllText(path)).Properties())
                {
                    var type = Type.GetType(entry.Name, true);
                    objects[entry.Name] = entry.Value.Select(o => (RealmObject)o.ToObject(type)).ToList();
                }
            }
            return objects;
        }

        private List<RealmObject> ListOf(Type type)
        {
            if (!_objects.TryGetValue(type.AssemblyQualifiedName, out var list))
            {
                list = _objects[type.AssemblyQualifiedName] = new List<RealmObject>();
            }
            return list;
        }

        public IQueryable<T> All<T>() where T : RealmObject
        {
            lock (_objects)
            {
                // Returns a copy taken now; unlike Realm's live results, later adds or removes
                // never show in it.
                return ListOf(typeof(T)).OfType<T>().ToList().AsQueryable();
            }
        }

        public void Write(Action action)
        {
            lock (_objects)
            {
                action();
                Save();
            }
        }

        public Transaction BeginWrite()
        {
            return new Transaction(this);
        }

        public T Add<T>(T obj) where T : RealmObject
        {
            lock (_objects)
            {
                // Works with or without an open write, unlike Realm, which throws outside a write
                // transaction; the file is updated only at the next Write or Commit.
                ListOf(obj.GetType()).Add(obj);
            }
            return obj;
        }

        public void Remove(RealmObject obj)
        {
            lock (_objects)
            {
                ListOf(obj.GetType()).Remove(obj);
            }
        }

        internal void Save()
        {
            lock (_objects)
            {
                File.WriteAllText(_path, JsonConvert.SerializeObject(_objects, Formatting.Indented));
            }
        }
    }

    public class Transaction : IDisposable
    {
        private readonly Realm _realm;

        internal Transaction(Realm realm)
        {
            _realm = realm;
        }

        public void Commit()
        {
            _realm.Save();
        }

        /// <summary>
        /// Nothing is rolled back: uncommitted changes stay in memory, unlike Realm, where
        /// disposing an uncommitted transaction discards them.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class RealmObject
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
    }
}
