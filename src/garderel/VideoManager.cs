/*
 * Lists the entries of a zip archive of videos and creates IVideo instances through a creator the
 * caller supplies. SetVideoZip keeps the archive bytes and records the entry names. Play looks a
 * name up through Find, which caches instances built from the archive.
 */
using System;
using Util;
using System.Collections.Generic;
using System.IO;
using DeJson;
using garderel;
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;

namespace garderel
{
    public class VideoManager : Singleton<VideoManager>
    {
        /// <summary>
        /// Receives the name and a slice of bytes, where data is null with count 0 for a name not
        /// in the archive list.
        /// </summary>
        public delegate IVideo VideoCreator(string name, byte[] data, int offset, int count);

        public List<string> videos = new List<string>();
        private byte[] videoZip;
        private Dictionary<string, IVideo> m_caches = new Dictionary<string, IVideo>();
        private VideoCreator m_creator;

        /// <summary>
        /// Records each entry's file name without its directory, cut at the first dot. For example,
        /// "cut/intro.xml" becomes "intro"; a directory or a name without a dot is not recorded.
        /// </summary>
        public void SetVideoZip(byte[] videoZip, VideoCreator creator)
        {
            this.videoZip = videoZip;
            m_creator = creator;
            videos.Clear();
            using (var zipFile = new ZipInputStream(new MemoryStream(videoZip)))
            {
                ZipEntry entry = null;
                while ((entry = zipFile.GetNextEntry()) != null)
                {
                    var ss = entry.Name.Split('/');
                    var s = ss[ss.Length - 1];
                    var p = s.IndexOf('.');
                    if (p >= 0) videos.Add(s.Substring(0, p));
                }
            }
        }

        public void Play(string name, Action restore, Action whenFinished = null)
        {
            // An empty or null name, or a listed one with no XML entry, plays nothing.
            if (!string.IsNullOrEmpty(name))
            {
                Find(name)?.Play(restore, whenFinished);
            }
        }

        private IVideo Find(string name)
        {
            IVideo cache;
            if (m_caches.TryGetValue(name, out cache)) { return cache; }
            // For a listed name, the archive is opened again and scanned for an entry whose file
            // name, without directories, is the name plus ".xml".
            if (videos.Contains(name))
            {
                using (var zipFile = new ZipInputStream(new MemoryStream(videoZip)))
                {
                    ZipEntry entry = null;
                    var s = name + ".xml";
                    while ((entry = zipFile.GetNextEntry()) != null)
                    {
                        var ss = entry.Name.Split('/');
                        if (s == ss[ss.Length - 1])
                        {
                            // The entry is inflated into Zip.dangers_4M, and the creator gets that
                            // buffer from offset 0 with the inflated length. The result is cached
                            // under the name.
                            var len = Zip.InflateNotSafe(zipFile);
                            m_caches.Add(name, cache = m_creator.Invoke(name, Zip.dangers_4M, 0, len));
                            return cache;
                        }
                    }
                }
                return null;
            }
            else
            {
                // An instance for an unlisted name is created on each call and is not cached.
                return m_creator.Invoke(name, null, 0, 0);
            }
        }
    }
}
