// Stand-in for Firebase (a server that can't be had here): a small working replacement of the
// Realtime Database as one JSON tree with real queries, kept in a local file when the database URL
// is a file path, and analytics that print each event.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Firebase
{
    /// <summary>
    /// Reads and writes finish before their task is returned, with no listeners or offline cache,
    /// unlike Firebase, whose tasks complete after a server round trip.
    /// </summary>
    public class FirebaseApp
    {
        public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();
        internal string databaseUrl;
    }
}

namespace Firebase.Unity.Editor
{
    public static class FirebaseEditorExtensions
    {
        /// <summary>The database is read again from its URL, as by a new start of the app.</summary>
        public static void SetEditorDatabaseUrl(this FirebaseApp app, string url)
        {
            app.databaseUrl = url;
            Database.FirebaseDatabase.instance = null;
        }
    }
}

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name) { Console.WriteLine("Analytics " + name); }
        public static void LogEvent(string name, string parameterName, long parameterValue) { Console.WriteLine("Analytics " + name + " " + parameterName + "=" + parameterValue); }
    }
}

namespace Firebase.Database
{
    public class FirebaseDatabase
    {
        internal static FirebaseDatabase instance;
        readonly string file;
        internal Dictionary<string, object> root = new Dictionary<string, object>();

        FirebaseDatabase(string url)
        {
            bool local = url != null && !url.StartsWith("http://") && !url.StartsWith("https://");
            file = local ? Path.GetFullPath(url) : null;
            if (local && File.Exists(file)) root = (Dictionary<string, object>)FromJson(JsonDocument.Parse(File.ReadAllText(file)).RootElement) ?? root;
        }

        /// <summary>The database of the URL that FirebaseApp.DefaultInstance was given.</summary>
        public static FirebaseDatabase DefaultInstance
        {
            get
            {
                if (instance == null) instance = new FirebaseDatabase(FirebaseApp.DefaultInstance.databaseUrl);
                return instance;
            }
        }

        public DatabaseReference RootReference { get { return new DatabaseReference(this, new string[0]); } }

        internal void Save() { if (file != null) File.WriteAllText(file, JsonSerializer.Serialize(root)); }

        internal static object FromJson(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> node = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject())
                    {
                        object v = FromJson(p.Value);
                        if (v != null) node[p.Name] = v;
                    }
                    return node.Count > 0 ? node : null;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt64(out long l) ? (object)l : e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                // JSON arrays become null and are dropped here, while Firebase keeps them as
                // children keyed 0, 1, 2 and so on.
                default: return null;
            }
        }

        internal static object FromValue(object value)
        {
            return value == null ? null : FromJson(JsonSerializer.SerializeToElement(value, value.GetType()));
        }
    }

    public class Query
    {
        internal readonly FirebaseDatabase db;
        internal readonly string[] path;
        internal string orderBy;
        internal int limitToLast = -1;
        internal object startAt;

        internal Query(FirebaseDatabase db, string[] path) { this.db = db; this.path = path; }

        Query With(Action<Query> change)
        {
            Query q = new Query(db, path) { orderBy = orderBy, limitToLast = limitToLast, startAt = startAt };
            change(q);
            return q;
        }

        public Query OrderByChild(string child) { return With(q => q.orderBy = child); }
        public Query LimitToLast(int limit) { return With(q => q.limitToLast = limit); }
        public Query StartAt(double value) { return With(q => q.startAt = value); }

        public Task<DataSnapshot> GetValueAsync()
        {
            object value = Get(db.root, path);
            List<DataSnapshot> children = null;
            if (value is Dictionary<string, object> node)
            {
                // Keys sort ordinally here, while Firebase puts keys that parse as 32-bit integers
                // first in numeric order, so "10" and "9" sort differently.
                IEnumerable<KeyValuePair<string, object>> items = node.OrderBy(p => p.Key, StringComparer.Ordinal);
                if (orderBy != null)
                {
                    string[] by = Split(orderBy);
                    items = items.OrderBy(p => Get(p.Value, by), Comparer<object>.Create(Compare)).ToList();
                    if (startAt != null) items = items.Where(p => Compare(Get(p.Value, by), startAt) >= 0);
                }
                List<KeyValuePair<string, object>> list = items.ToList();
                if (limitToLast >= 0) list = list.Skip(Math.Max(0, list.Count - limitToLast)).ToList();
                children = list.Select(p => new DataSnapshot(p.Key, p.Value)).ToList();
                value = list.Count > 0 ? list.ToDictionary(p => p.Key, p => p.Value) : null;
            }
            return Task.FromResult(new DataSnapshot(path.LastOrDefault(), value, children));
        }

        /// <summary>The database's order: missing, false, true, numbers, strings, then objects.</summary>
        static int Compare(object a, object b)
        {
            int ra = Rank(a), rb = Rank(b);
            if (ra != rb) return ra.CompareTo(rb);
            if (ra == 3) return Convert.ToDouble(a).CompareTo(Convert.ToDouble(b));
            if (ra == 4) return string.CompareOrdinal((string)a, (string)b);
            return 0;
        }

        static int Rank(object v)
        {
            if (v == null) return 0;
            if (v is bool b) return b ? 2 : 1;
            if (v is string) return 4;
            if (v is Dictionary<string, object>) return 5;
            return 3;
        }

        internal static string[] Split(string p) { return p.Split('/', StringSplitOptions.RemoveEmptyEntries); }

        internal static object Get(object node, IEnumerable<string> path)
        {
            foreach (string key in path)
            {
                Dictionary<string, object> d = node as Dictionary<string, object>;
                if (d == null || !d.TryGetValue(key, out node)) return null;
            }
            return node;
        }
    }

    public class DatabaseReference : Query
    {
        static long lastPush;

        internal DatabaseReference(FirebaseDatabase db, string[] path) : base(db, path) { }

        public string Key { get { return path.LastOrDefault(); } }

        public DatabaseReference Child(string pathString) { return new DatabaseReference(db, path.Concat(Split(pathString)).ToArray()); }

        /// <summary>A new child with a unique key that sorts after every key pushed before it.</summary>
        public DatabaseReference Push()
        {
            // Keys here are a dash, 16 hex digits of ticks and 4 random hex digits, not Firebase's
            // 20-character push IDs.
            long now = Math.Max(DateTime.UtcNow.Ticks, lastPush + 1);
            lastPush = now;
            return Child("-" + now.ToString("x16") + Guid.NewGuid().ToString("N").Substring(0, 4));
        }

        public Task SetValueAsync(object value) { Set(path, FirebaseDatabase.FromValue(value)); db.Save(); return Task.CompletedTask; }

        public Task SetRawJsonValueAsync(string json) { Set(path, FirebaseDatabase.FromJson(JsonDocument.Parse(json).RootElement)); db.Save(); return Task.CompletedTask; }

        public Task RemoveValueAsync() { Set(path, null); db.Save(); return Task.CompletedTask; }

        /// <summary>Sets each value at its path under this reference, all at once.</summary>
        public Task UpdateChildrenAsync(IDictionary<string, object> update)
        {
            // Entries are applied in turn and overlapping paths are allowed here, unlike Firebase,
            // which rejects an update where one path lies inside another.
            foreach (KeyValuePair<string, object> p in update) Set(path.Concat(Split(p.Key)).ToArray(), FirebaseDatabase.FromValue(p.Value));
            db.Save();
            return Task.CompletedTask;
        }

        void Set(string[] at, object value)
        {
            // A non-object value at the root empties the whole tree here, where Firebase would
            // store the value itself.
            if (at.Length == 0) { db.root = value as Dictionary<string, object> ?? new Dictionary<string, object>(); return; }
            Dictionary<string, object> node = db.root;
            List<Dictionary<string, object>> trail = new List<Dictionary<string, object>>();
            for (int i = 0; i < at.Length - 1; i++)
            {
                trail.Add(node);
                if (!(node.TryGetValue(at[i], out object next) && next is Dictionary<string, object>))
                {
                    if (value == null) return;
                    next = node[at[i]] = new Dictionary<string, object>();
                }
                node = (Dictionary<string, object>)next;
            }
            if (value == null) node.Remove(at[at.Length - 1]);
            else node[at[at.Length - 1]] = value;
            for (int i = trail.Count - 1; i >= 0 && node.Count == 0; i--)
            {
                trail[i].Remove(at[i]);
                node = trail[i];
            }
        }
    }

    public class DataSnapshot
    {
        readonly List<DataSnapshot> children;

        internal DataSnapshot(string key, object value, List<DataSnapshot> children = null)
        {
            Key = key;
            Value = value;
            this.children = children;
        }

        public string Key { get; private set; }
        public object Value { get; private set; }
        public bool Exists { get { return Value != null; } }

        public DataSnapshot Child(string path) { return new DataSnapshot(Query.Split(path).LastOrDefault(), Query.Get(Value, Query.Split(path))); }

        public IEnumerable<DataSnapshot> Children
        {
            get
            {
                if (children != null) return children;
                Dictionary<string, object> node = Value as Dictionary<string, object>;
                return node == null ? new List<DataSnapshot>() : node.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => new DataSnapshot(p.Key, p.Value)).ToList();
            }
        }

        public long ChildrenCount { get { return Children.Count(); } }
    }

    public class DatabaseError
    {
        public string Message { get; set; }
    }

    public class ChildChangedEventArgs : EventArgs
    {
        public DatabaseError DatabaseError { get; set; }
    }
}
