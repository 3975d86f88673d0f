/*
 * Keeps per-area zip files of word classes in step with a remote school list and caches their
 * parsed contents per grade. Switch loads that list for one language from the manifest's file, and
 * it must run before GetState or the Find methods read it. GetState compares the local record of a
 * zip with the list's md5 and size. ReadBooks(lsag) parses a current zip at once, or downloads it
 * through a frame and then updates and saves the record, parses it and fires onLSAGUpdate.
 * ParseBooks inflates each grade entry into WordClass lists stored in totals.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using Util;

using ICSharpCode.SharpZipLib.Zip;

namespace garderel
{
    public class LSAGManager : Language
    {
        public static LSAGManager Instance { get; private set; }
        /// <summary>
        /// Instance of LSAGManager
        /// </summary>
        public static LSAGManager Inst()
        {
            return Instance;
        }

        public enum State
        {
            Normal,
            NeedUpdate,
            NeedDownload,
        }

        public class Debug
        {
            public string debug;
            public List<WordClass> classes = new List<WordClass>();
        }

        /// <summary>
        /// Parsed word classes per grade key, filled by ParseBooks, read by FindClasses, and
        /// cleared one key at a time by ReadBooks(lsag) before a download.
        /// </summary>
        Dictionary<LSAG, Debug> totals = new Dictionary<LSAG, Debug>();
        public Param1Actions<LSAG> onLSAGUpdate = new Param1Actions<LSAG>();

        public LSAGManager() : base(Application.persistentDataPath)
        {
            Instance = this;
            LoadLocalMeta();
        }

        public State GetState(LSAG lsag)
        {
            // Loads the school list for this language first, so the remote lookup below sees its
            // areas.
            Switch(lsag.l);

            string localFile = lsag.FileName();
            var localItem = localInfos.hashs.Find(it => it.name == localFile);
            if (localItem == null)
                return State.NeedDownload;
            else
            {
                // A record whose file is gone is dropped here, so GetState can shrink
                // localInfos.hashs.
                if (!LocalExist(lsag))
                {
                    localInfos.hashs.Remove(localItem);
                    return State.NeedDownload;
                }

                var remoteArea = remoteInfos.Find(it => it.school == lsag.school).areas.Find(it => it.area == lsag.area);
                // Either value differing is enough: an equal md5 with another size still reports
                // NeedUpdate.
                if (remoteArea.md5 != localItem.md5 || remoteArea.size != localItem.size)
                    return State.NeedUpdate;

                return State.Normal;
            }
        }

        /// <summary>
        /// Starts at -1 so the first Switch for the manifest's language loads the list.
        /// </summary>
        int m_langId = -1;

        /// <summary>
        /// Loads the school list of langId once, from the file that GamePath.manifest.lsag names
        /// for that language in localPath; any other language, or a missing file, leaves it as it
        /// is.
        /// </summary>
        public void Switch(int langId)
        {
            var meta = GamePath.manifest.lsag;
            if (langId == m_langId || meta == null || meta.langId != langId)
                return;
            string fullPath = Path.Combine(localPath, meta.file);
            if (!File.Exists(fullPath))
                return;
            // m_langId is set only after loading, so a call that found no file lets a later call
            // try again.
            remoteInfos.Clear();
            LoadRemote(remoteInfos, new MemoryStream(File.ReadAllBytes(fullPath)));
            m_langId = langId;
        }

        /// <summary>
        /// Parses every local area zip that is up to date (Normal) and not parsed yet; the others
        /// wait for ReadBooks(lsag). Walks backwards, since GetState drops records of missing files.
        /// </summary>
        public void ReadBooks()
        {
            for (int i = localInfos.hashs.Count - 1; i >= 0; --i)
            {
                string areaZip = localInfos.hashs[i].name;
                var key = LSAG.Parse(areaZip);
                if (GetState(key) != State.Normal)
                    continue;
                bool parsed = false;
                // Cache keys are per grade, so any key with this school and area means the zip was
                // parsed already.
                foreach (var it in totals.Keys)
                    parsed |= it.school == key.school && it.area == key.area;
                if (!parsed)
                    ParseBooks(areaZip);
            }
        }

        public School FindSchool(LSAG lsag)
        {
            return remoteInfos.Find(it => it.school == lsag.school);
        }

        public Area FindArea(LSAG lsag)
        {
            return FindSchool(lsag).areas.Find(it => it.area == lsag.area);
        }

        public Grade FindGrade(LSAG lsag)
        {
            return Array.Find(FindArea(lsag).grades, it => it.grade == lsag.grade);
        }

        public List<WordClass> FindClasses(LSAG lsag)
        {
            Debug debug;
            if (totals.TryGetValue(lsag, out debug))
            {
                return debug.classes;
            }
            return null;
        }

        public void ReadBooks(LSAG lsag, Action done = null)
        {
            // An LSAG that tests false does nothing, and done is not invoked.
            if (!lsag)
                return;

            Switch(lsag.l);
            State state = GetState(lsag);
            string localFile = lsag.FileName();

            switch(state)
            {
                case State.Normal:
                    // A cached grade is served without reading the zip again, and done runs
                    // synchronously in this case.
                    if (!totals.ContainsKey(lsag))
                    {
                        ParseBooks(localFile);
                    }

                    done?.Invoke();

                    break;

                case State.NeedUpdate:
                case State.NeedDownload:
                    // Drops only this grade's cached classes; other grades of the area stay until
                    // ParseBooks overwrites their keys.
                    totals.Remove(lsag);
                    var fileList = GamePath.manifest.lsag;
                    var remoteArea = remoteInfos.Find(it => it.school == lsag.school).areas.Find(it => it.area == lsag.area);
                    // The download name is the manifest path followed by the area's file name,
                    // checked against the remote md5 and size.
                    Singleton<GuiManager>.Inst().ShowFrame<LSharpScript.DownloadFileFrame>().Download(new AssetMetaInfo()
                    {
                        name = fileList.path + remoteArea.file,
                        md5 = remoteArea.md5,
                        size = remoteArea.size
                    },
                    // The frame writes where it is told; ParseBooks reads from localPath.
                    Path.Combine(localPath, localFile),
                    new Action(()=> {
                        // Runs when the download completes; the record takes the remote md5 and
                        // size, so a later GetState reports Normal.
                        var localItem = localInfos.hashs.Find(it => it.name == localFile);
                        if (localItem != null)
                        {
                            localItem.md5 = remoteArea.md5;
                            localItem.size = remoteArea.size;
                        }
                        else
                        {
                            localInfos.hashs.Add(new AssetMetaInfo()
                            {
                                name = localFile,
                                md5 = remoteArea.md5,
                                size = remoteArea.size
                            });
                        }
                        // Saving before parsing keeps the stored record matching the file even if
                        // ParseBooks throws.
                        SaveLocalMeta();
                        ParseBooks(localFile);
                        onLSAGUpdate.Fire(lsag);

                        // done comes after parsing and the event, so a caller can use FindClasses
                        // at once.
                        done?.Invoke();
                    }));

                    break;
            }
        }

        /// <summary>
        /// Each zip entry is one grade's file, matched by name against area.grades. A grade whose
        /// key is already cached has its entry replaced.
        /// </summary>
        void ParseBooks(string areaZip)
        {
            var key = LSAG.Parse(areaZip);
            var area = remoteInfos.Find(it => it.school == key.school).areas.Find(it => it.area == key.area);
            using (var zip = new ZipInputStream(new MemoryStream(File.ReadAllBytes(Path.Combine(localPath, areaZip)))))
            {
                while (true)
                {
                    ZipEntry theEntry = zip.GetNextEntry();
                    if (theEntry == null)
                        break;

                    // Entries larger than the shared dangers_4M buffer are rejected before
                    // inflating.
                    if (theEntry.Size > Zip.dangers_4M.Length)
                        throw new Exception("to big file");

                    // The entry name picks the grade, and Make builds its key from the zip's
                    // language, school and area.
                    Grade grade = Array.Find(area.grades, it => it.file == theEntry.Name);
                    LSAG lsag = Make((int)key.l, (int)key.school, (int)key.area, grade.grade);

                    // The label joins zip and grade file names: zip a.zip with grade file g1 gives
                    // a.zip_g1.
                    Debug debug = new Debug(){ debug = areaZip + "_" + grade.file };
                    // Inflates into the shared buffer and returns the byte count; the classes are
                    // read from the first count bytes before the next entry reuses the buffer.
                    int count = Zip.InflateNotSafe(zip);
                    WordClass.LoadClasses(debug.classes, new MemoryStream(Zip.dangers_4M, 0, count));

                    totals[lsag] = debug;
                }
            }
        }
    }
}
