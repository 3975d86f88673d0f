/*
 * Keeps one SQLite file per player under the app's persistent data path and drives every
 * registered table over one shared connection. OnNewPlayer sets the player id and empties the
 * tables; OnMainEnter opens or creates the file and hands the connection to each IDbt; OnMainExit
 * calls their UnInitialize. Run wraps a change in a transaction and stamps the player's Meta row
 * with the server time, which serves as the local version. Push uploads the compressed file when
 * that version has moved on, at most once per 10 seconds of server time, and Sync or ForceUpdate
 * replace the file from server data.
 */
using System.Collections.Generic;
using SQLite;
using Util;

namespace garderel.archive
{
    public class DB : Singleton<DB>, IModule, INewPlayer

    {
        /// <summary>
        /// Public and static: every table in it gets the connection on Refresh, UnInitialize on
        /// OnMainExit and DelteAll on OnNewPlayer.
        /// </summary>
        public static List<IDbt> dbts = new List<IDbt>();

        private SQLiteConnection m_connection;
        /// <summary>
        /// Holds one Meta row per player; its version is what GetVersion, Sync and Push compare.
        /// </summary>
        private readonly SQL<long, Meta> m_meta = new SQL<long, Meta>();

        /// <summary>
        /// Throttle state for Push, the server time of the last upload and the version it sent,
        /// both 0 until the first upload.
        /// </summary>
        private long m_lastUploadTimeMs;
        private long m_lastUploadVersion;
        private long m_playerId;

        private string GetPath()
        {
            // E.g. player 42 gives <persistent path>/42.db; before OnNewPlayer sets an id the name
            // is 0.db.
            return UnityEngine.Application.persistentDataPath + "/" + m_playerId + ".db";
        }

        /// <summary>
        /// Fired by Sync with the server data when the server's version is not newer than the local
        /// one.
        /// </summary>
        public Param1Actions<byte[]> onForceUpdate = new Param1Actions<byte[]>();

        public DB()
        {
            // Each DB constructed adds its own Meta table to the shared list.
            dbts.Add(m_meta);
        }

        public void OnLogin()
        {
        }

        public void OnLogout()
        {
        }

        public void OnMainEnter()
        {
            Refresh();
        }

        public void OnMainExit()
        {
            for (var i = 0; i < dbts.Count; ++i)
            {
                dbts[i].UnInitialize();
            }
        }

        public void OnNewPlayer(long playerId)
        {
            // The id names the file that the next OnMainEnter opens.
            m_playerId = playerId;
            // Exceptions are swallowed: a table that throws, as one not yet given a connection
            // does, ends the loop and the tables after it keep their rows.
            try
            {
                for (var i = 0; i < dbts.Count; ++i)
                {
                    dbts[i].DelteAll();
                }
            }
            catch (System.Exception)
            {
            }
        }

        private void Refresh()
        {
            string path = GetPath();
            bool exist = System.IO.File.Exists(path);
            // Create is added only when the file is missing, so an existing file is opened as it
            // is.
            SQLite.SQLiteOpenFlags flags = exist ? SQLiteOpenFlags.ReadWrite : (SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create);
            m_connection = new SQLite.SQLiteConnection(path, flags, true);

            // Every table gets the new connection and runs CreateTable on it, so a freshly created
            // file gets its tables.
            for (var i = 0; i < dbts.Count; ++i)
            {
                dbts[i].Initialize(m_connection);
            }
        }

        /// <summary>
        /// Closes and drops the connection; a later Refresh opens it again.
        /// </summary>
        public void OnStopGame()
        {
            if (null != m_connection)
            {
                m_connection.Close();
                m_connection = null;
            }
        }

        public void Sync(long remoteVersion, byte[] serverZipData)
        {
            // Empty or null data means nothing to apply, so onForceUpdate listeners are not told
            // either.
            if (null == serverZipData || serverZipData.Length == 0)
            {
                return;
            }
            // Example: remote 1700 against local 1650 replaces the file; remote 1650 or less keeps
            // it and passes the data to onForceUpdate.
            if (remoteVersion > GetVersion())
            {
                ForceUpdate(serverZipData);
                return;
            }
            onForceUpdate.Fire(serverZipData);
        }

        public void ForceUpdate(byte[] serverZipData)
        {
            try
            {
                // size is the inflated length; the bytes written below are the first size bytes of
                // Zip.dangers_4M.
                int size = Zip.InflateNotSafe(serverZipData, 0, serverZipData.Length);

                string path = GetPath();
                // The open connection holds the file, so it is closed before the file is replaced.
                if (null != m_connection)
                {
                    m_connection.Close();
                    m_connection = null;
                }
                // Deleted first because OpenWrite does not truncate, so a shorter new file would
                // keep the old file's tail.
                if (System.IO.File.Exists(path))
                {
                    System.IO.File.Delete(path);
                }
                using (var sw = System.IO.File.OpenWrite(path))
                {
                    sw.Write(Zip.dangers_4M, 0, size);
                }

                // Opens the new file and hands the connection to every table.
                Refresh();
            }
            catch (System.Exception e)
            {
                Logger.Instance.Fatal(e.Message, e);
                // If the failure came after the connection was closed, this reopens whatever file
                // is now at the path so the tables keep a connection.
                if (null == m_connection)
                {
                    Refresh();
                }
            }
        }

        public void Push()
        {
            long version = GetVersion();
            // At most one upload per 10000 ms of server time: after an upload at 50000 the next
            // may go once server time passes 60000.
            if (TimerManager.Inst().serverTimeMs > m_lastUploadTimeMs + 10000)
            {
                // A last version of 0 or less means nothing was uploaded yet; otherwise only a
                // version newer than the last upload goes.
                if (m_lastUploadVersion <= 0 || version > m_lastUploadVersion)
                {
                    m_lastUploadTimeMs = TimerManager.Inst().serverTimeMs;
                    m_lastUploadVersion = version;

                    // The file is read whole below, so the connection is closed first and Refresh
                    // reopens it after the request is sent.
                    m_connection.Close();

                    byte[] localBinary = System.IO.File.ReadAllBytes(GetPath());
                    // The compressed file goes to the server stamped with its version.
                    HttpNetwork.http.Communicate(new vellabex.ArchiveRequest()
                    {
                        utcMs = version,
                        data = Zip.XDeflateNotSafe(localBinary, 0, localBinary.Length)
                    });

                    Refresh();
                }
            }
        }

        /// <summary>
        /// 0 when the player has no Meta row yet, so in Sync any positive remote version counts as
        /// newer.
        /// </summary>
        private long GetVersion()
        {
            Meta meta = m_meta.Get(m_playerId);
            return null == meta ? 0 : meta.version;
        }

        /// <summary>
        /// The Meta row is updated in place or inserted; both paths end in InsertOrReplace in SQL.
        /// </summary>
        private void SetVersion(long version)
        {
            Meta meta = m_meta.Get(m_playerId);
            if (null != meta)
            {
                meta.version = version;
                m_meta.Update(meta);
            }
            else
            {
                m_meta.Insert(new Meta
                {
                    playerId = m_playerId,
                    version = version
                });
            }
        }

        /// <summary>
        /// act runs in one transaction with the version stamp, so its changes and the new version
        /// commit together; on an exception both roll back and the exception is logged, not
        /// rethrown.
        /// </summary>
        public void Run(System.Action act)
        {
            try
            {
                m_connection.BeginTransaction();
                act();
                SetVersion(TimerManager.Inst().serverTimeMs);
                m_connection.Commit();
            }
            catch (System.Exception e)
            {
                Logger.Instance.Fatal(e.Message, e);
                m_connection.Rollback();
            }
        }

        /// <summary>
        /// Table of V rows keyed by K; db is set only by Initialize, so the other members need
        /// Initialize to have run first.
        /// </summary>
        public class SQL<K, V> : IDbt
       where V : class, IV<K>, new()
        {
            public SQLiteConnection db
            {
                get;
                private set;
            }

            public void Initialize(SQLiteConnection db)
            {
                this.db = db;
                db.CreateTable<V>();
            }

            public void UnInitialize()
            {
            }

            public IList<V> GetAll()
            {
                return db.Table<V>().ToList();
            }

            public void DelteAll()
            {
                db.DeleteAll<V>();
            }

            /// <summary>
            /// Insert and Update both call InsertOrReplace, so inserting an existing key overwrites
            /// that row instead of failing.
            /// </summary>
            public void Insert(V value)
            {
                db.InsertOrReplace(value);
            }

            /// <summary>
            /// True when at least one row with that primary key was deleted.
            /// </summary>
            public bool Remove(K key)
            {
                return 0 < db.Delete<V>(key);
            }

            public V Get(K key)
            {
                // sqlite-net's Find returns null when no row has the key, which IsExist relies on.
                return db.Find<V>(key);
            }

            public bool IsExist(K key)
            {
                return null != Get(key);
            }

            public void Update(V value)
            {
                db.InsertOrReplace(value);
            }

            public int Count()
            {
                return db.Table<V>().Count();
            }

            /// <summary>
            /// Reads every row, then maps each through converter in table order; an empty table
            /// gives an empty list.
            /// </summary>
            public List<U> GetAll<U>(System.Converter<V, U> converter)
            {
                IList<V> list = GetAll();
                List<U> xlist = new List<U>(list.Count);
                for (var i = 0; i < list.Count; ++i)
                {
                    xlist.Add(converter(list[i]));
                }
                return xlist;
            }
        }

        /// <summary>
        /// One row per player; key returns the primary key, playerId, to satisfy IV&lt;long&gt;.
        /// </summary>
        private class Meta : IV<long>
        {
            [SQLite.PrimaryKey]
            public long playerId { get; set; }

            public long version { get; set; }
            public long key
            {
                get
                {
                    return playerId;
                }
            }
        }
    }
}
