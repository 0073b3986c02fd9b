/*
 * Keeps a string-keyed cache of T values shared across threads, each wrapped in a CacheInfoData
 * that records when it was last read or written. Callers store values through Add or the indexer
 * and fetch them through the indexer or AddOrGet, which runs a producer delegate only when the key
 * is absent or an update is forced. When a size or time limit is given, a System.Timers.Timer
 * evicts entries on each tick, either the least recently used one or every expired one. With a
 * file name, the dictionary is binary-deserialized from the data directory at construction and
 * written back in Dispose, so Dispose must run for changes to persist.
 */
using Common.Manager;
using Common.Util.Log;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Timers;
namespace Common.Data
{
    public class CacheInfo<T> : IDisposable where T : new()
    {
        /// <summary>
        /// Holds one cached value with its last-access time. The keys written in GetObjectData must
        /// match those read by the deserialization constructor. BinaryFormatter can only persist
        /// the entry when T itself is serializable.
        /// </summary>
        [Serializable]
        public class CacheInfoData : ISerializable
        {
            protected T m_data;
            public T Data
            {
                // Reading Data refreshes the timestamp as well as writing it, so a lookup counts
                // as a use for both size-based and time-based eviction.
                get
                {
                    m_lasttime = DateTime.Now;
                    return m_data;
                }
                set
                {
                    m_lasttime = DateTime.Now;
                    m_data = value;
                }
            }
            /// <summary>
            /// Returns the stamp without touching it, so eviction code can compare entries without
            /// refreshing them.
            /// </summary>
            public DateTime LastTime
            {
                get
                {
                    return m_lasttime;
                }
            }
            protected DateTime m_lasttime = DateTime.MinValue;
            protected internal CacheInfoData(T data)
            {
                m_data = data;
                m_lasttime = DateTime.Now;
            }
            protected CacheInfoData(SerializationInfo info, StreamingContext context)
            {
                m_data = (T)info.GetValue("m_data", typeof(T));
                m_lasttime = (DateTime)info.GetValue("m_lasttime", typeof(DateTime));
            }
            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                info.AddValue("m_data", m_data);
                info.AddValue("m_lasttime", m_lasttime);
            }
            /// <summary>
            /// Lets the cache give every entry the same shared moment, as it does after loading
            /// from disk.
            /// </summary>
            public void UpdateTime(DateTime now)
            {
                m_lasttime = now;
            }
        }
        /// <summary>
        /// CacheUpdateDelegate decides whether AddOrGet must refresh a key. CachedDelegate produces
        /// the value to store. CacheUpdatedHandler is raised after every Add.
        /// </summary>
        public delegate bool CacheUpdateDelegate(object[] args);
        public delegate T CachedDelegate(params object[] args);
        public delegate void CacheUpdatedHandler(string key, T data);
        protected Dictionary<string, CacheInfoData> m_info = new Dictionary<string, CacheInfoData>();
        protected string m_fileName = string.Empty;
        /// <summary>
        /// Persisted caches are stored in a "data" folder under DataManager's MyDocumentDirectory;
        /// Save and Load combine this folder with m_fileName.
        /// </summary>
        protected string m_baseDirectoryName = Path.Combine(DataManager.GetInstance().MyDocumentDirectory, "data");
        /// <summary>
        /// Infinity here, and TimeSpan.MaxValue for the time limit, mean no limit; the timer
        /// handler skips any limit left at that value.
        /// </summary>
        protected double m_limitSize = double.PositiveInfinity;
        protected TimeSpan m_limitTime = TimeSpan.MaxValue;
        /// <summary>
        /// Timer period in milliseconds. It is read only when StartTimer builds the timer, so
        /// setting Interval after a limit-taking constructor has run changes nothing until
        /// StartTimer is called again.
        /// </summary>
        protected double m_interval = 10000.0;
        protected System.Timers.Timer m_timer;
        public event CacheUpdatedHandler CacheUpdated;
        public T this[string key]
        {
            // A missing key yields a new T from its parameterless constructor without storing it,
            // so Contains still returns false afterwards.
            get
            {
                lock (this)
                {
                    if (!m_info.ContainsKey(key))
                    {
                        return Activator.CreateInstance<T>();
                    }
                    return m_info[key].Data;
                }
            }
            set
            {
                lock (this)
                {
                    Add(key, value);
                }
            }
        }
        public double Interval
        {
            get
            {
                return m_interval;
            }
            set
            {
                m_interval = value;
            }
        }
        /// <summary>
        /// No limits and no file: entries stay until Clear, no timer runs, and Dispose has nothing
        /// to save.
        /// </summary>
        public CacheInfo()
        {
        }
        public CacheInfo(double limitSize)
        {
            m_limitSize = limitSize;
            StartTimer();
        }
        public CacheInfo(TimeSpan limitTime)
        {
            m_limitTime = limitTime;
            StartTimer();
        }
        /// <summary>
        /// Loads the saved dictionary but starts no timer, since no limit is set.
        /// </summary>
        public CacheInfo(string filename)
        {
            m_fileName = filename;
            if (m_fileName != string.Empty)
            {
                Load();
            }
        }
        public CacheInfo(double limitSize, TimeSpan limitTime)
        {
            m_limitSize = limitSize;
            m_limitTime = limitTime;
            StartTimer();
        }
        public CacheInfo(double limitSize, string filename)
        {
            m_limitSize = limitSize;
            m_fileName = filename;
            if (m_fileName != string.Empty)
            {
                Load();
            }
            StartTimer();
        }
        public CacheInfo(TimeSpan limitTime, string filename)
        {
            m_limitTime = limitTime;
            m_fileName = filename;
            if (m_fileName != string.Empty)
            {
                Load();
            }
            StartTimer();
        }
        public CacheInfo(double limitSize, TimeSpan limitTime, string filename)
        {
            m_limitSize = limitSize;
            m_limitTime = limitTime;
            m_fileName = filename;
            if (m_fileName != string.Empty)
            {
                Load();
            }
            StartTimer();
        }
        /// <summary>
        /// The timer is stopped first so no eviction runs after disposal; a cache with a file name
        /// is then written to disk.
        /// </summary>
        public void Dispose()
        {
            StopTimer();
            if (m_fileName != string.Empty)
            {
                Save();
            }
        }
        public bool Contains(string key)
        {
            lock (this)
            {
                return m_info.ContainsKey(key);
            }
        }
        /// <summary>
        /// An existing key keeps its entry object and only its value is replaced; otherwise a new
        /// entry is added. Either way the stamp becomes now, and CacheUpdated is raised while the
        /// lock is still held.
        /// </summary>
        public T Add(string key, T data)
        {
            lock (this)
            {
                if (m_info.ContainsKey(key))
                {
                    m_info[key].Data = data;
                }
                else
                {
                    m_info.Add(key, new CacheInfoData(data));
                }
                if (CacheUpdated != null)
                {
                    CacheUpdated(key, m_info[key].Data);
                }
                return m_info[key].Data;
            }
        }
        /// <summary>
        /// Returns the cached value when present. Otherwise callback runs with args while the lock
        /// is held, so concurrent callers for the same key produce the value only once; the
        /// re-entrant lock lets the nested Add proceed.
        /// </summary>
        public T AddOrGet(string key, CachedDelegate callback, params object[] args)
        {
            lock (this)
            {
                if (m_info.ContainsKey(key))
                {
                    return m_info[key].Data;
                }
                return Add(key, callback(args));
            }
        }
        /// <summary>
        /// When forceupdate is true, callback always runs and overwrites the entry, even if the key
        /// already exists.
        /// </summary>
        public T AddOrGet(string key, bool forceupdate, CachedDelegate callback, params object[] args)
        {
            lock (this)
            {
                if (forceupdate)
                {
                    return Add(key, callback(args));
                }
                return AddOrGet(key, callback, args);
            }
        }
        /// <summary>
        /// updatecallback runs on every call, before the lookup, and its result chooses between
        /// refreshing the value and reusing the cached one.
        /// </summary>
        public T AddOrGet(string key, CacheUpdateDelegate updatecallback, object[] uargs, CachedDelegate callback, params object[] args)
        {
            lock (this)
            {
                return AddOrGet(key, updatecallback(uargs), callback, args);
            }
        }
        /// <summary>
        /// Any running timer is disposed first, so a restart never leaves two handlers evicting at
        /// once.
        /// </summary>
        protected void StartTimer()
        {
            if (m_timer != null)
            {
                StopTimer();
            }
            m_timer = new System.Timers.Timer(m_interval);
            m_timer.Elapsed += new ElapsedEventHandler(Remove_Timer_Elapsed);
            m_timer.Start();
        }
        protected void StopTimer()
        {
            if (m_timer == null)
            {
                return;
            }
            m_timer.Stop();
            m_timer.Close();
            m_timer.Dispose();
            m_timer = null;
        }
        /// <summary>
        /// Runs on a timer thread, and each eviction method takes the cache lock itself. Checking
        /// for MaxValue also keeps RemoveOfTime from adding TimeSpan.MaxValue to a DateTime, which
        /// would throw.
        /// </summary>
        private void Remove_Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (!double.IsInfinity(m_limitSize))
            {
                RemoveOfSize();
            }
            if (m_limitTime != TimeSpan.MaxValue)
            {
                RemoveOfTime();
            }
        }
        /// <summary>
        /// Measures the cache by binary-serializing the whole dictionary and taking the stream
        /// length in bytes. It then drops at most one entry per tick: the one with the oldest
        /// LastTime, and among equal times the later entry in enumeration order. With a 1000-byte
        /// limit and 1200 bytes serialized, one entry is removed now and the size is measured again
        /// on the next tick.
        /// </summary>
        protected void RemoveOfSize()
        {
            lock (this)
            {
                long size = 0;
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    new BinaryFormatter().Serialize(memoryStream, m_info);
                    size = memoryStream.Length;
                }
                if (size > m_limitSize)
                {
                    m_info.Remove(m_info.Aggregate(delegate(KeyValuePair<string, CacheInfoData> a, KeyValuePair<string, CacheInfoData> b)
                    {
                        if (a.Value.LastTime >= b.Value.LastTime)
                        {
                            return b;
                        }
                        return a;
                    }).Key);
                }
            }
        }
        /// <summary>
        /// now is taken once, before locking, so every entry is judged against the same moment.
        /// </summary>
        protected void RemoveOfTime()
        {
            DateTime now = DateTime.Now;
            lock (this)
            {
                // Expired keys are collected first and removed afterwards, because removing from
                // m_info while enumerating its Keys would invalidate the enumerator.
                List<string> expired = new List<string>();
                foreach (string key in m_info.Keys)
                {
                    // An entry expires when its last use plus the limit is earlier than now. With
                    // a 5-minute limit, an entry last used at 10:00 is removed by a tick at 10:06
                    // but kept by a tick at 10:04.
                    if (m_info[key].LastTime + m_limitTime < now)
                    {
                        expired.Add(key);
                    }
                }
                expired.ForEach(delegate(string key)
                {
                    m_info.Remove(key);
                });
            }
        }
        public void Clear()
        {
            lock (this)
            {
                m_info.Clear();
            }
        }
        protected void UpdateTime()
        {
            DateTime now = DateTime.Now;
            lock (this)
            {
                foreach (string key in m_info.Keys)
                {
                    m_info[key].UpdateTime(now);
                }
            }
        }
        /// <summary>
        /// An empty cache writes nothing, so an existing file keeps its earlier contents; otherwise
        /// the file is created or overwritten. Errors are logged and swallowed, so Dispose does not
        /// throw from here.
        /// </summary>
        protected void Save()
        {
            if (m_info.Count < 1)
            {
                return;
            }
            lock (this)
            {
                try
                {
                    using (FileStream fileStream = new FileStream(Path.Combine(m_baseDirectoryName, m_fileName), FileMode.Create))
                    {
                        new BinaryFormatter().Serialize(fileStream, m_info);
                    }
                }
                catch (Exception e)
                {
                    Logger.Log(e);
                }
            }
        }
        /// <summary>
        /// m_info is left unchanged when the file is missing, unreadable, or holds something other
        /// than the expected dictionary. Errors are logged, not thrown.
        /// </summary>
        protected void Load()
        {
            object obj = null;
            string path = Path.Combine(m_baseDirectoryName, m_fileName);
            lock (this)
            {
                try
                {
                    if (!File.Exists(path))
                    {
                        return;
                    }
                    using (FileStream fileStream = new FileStream(path, FileMode.Open))
                    {
                        obj = new BinaryFormatter().Deserialize(fileStream);
                    }
                }
                catch (Exception e)
                {
                    Logger.Log(e);
                }
                Dictionary<string, CacheInfoData> dictionary = obj as Dictionary<string, CacheInfoData>;
                if (dictionary != null)
                {
                    m_info = dictionary;
                }
                // Stamps every entry with the current time, so entries saved long ago are not
                // expired by the first time-limit tick after loading.
                UpdateTime();
            }
        }
    }
}
