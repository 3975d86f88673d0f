/*
 * Fetches player avatar textures from URLs and hands them to listeners through onRead. Query
 * answers from the in-memory list when the player's texture is already loaded; otherwise it queues
 * a job, unless one for that player is already waiting. The Loader coroutine, started by StartGame
 * and stopped by StopGame, takes jobs one at a time from the front of the queue and waits for each
 * download to finish before the next. Successful downloads are stored and fired, and failures are
 * dropped.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Util;

namespace garderel
{
    public class PlayerAvatarManager : Singleton<PlayerAvatarManager>
    {
        public static Texture2D defaultTex
        {
            get
            {
                // Unity's bool test also treats a destroyed texture as missing, so it is loaded
                // again on next access.
                if (!m_defaultTex) { m_defaultTex = BundleManager.Inst().LoadSync<Texture2D>(GamePath.asset.ui.texture, "avatar" + EX.PNG); }
                return m_defaultTex;
            }
        }
        private static Texture2D m_defaultTex;

        private List<Avatar> m_avatars = new List<Avatar>();
        private class Avatar
        {
            public long playerId;
            public Texture2D tex;
        }
        private LinkedList<Job> m_jobs = new LinkedList<Job>();
        private CoroutineHelper cor = new CoroutineHelper();

        private char[] splits = new char[] { '/', '\\' };

        public void StartGame()
        {
            cor.StartCoroutine(Loader());
        }
        public void StopGame()
        {
            cor.StopAll();
        }

        /// <summary>
        /// Runs until stopped and yields once per loop, so an empty queue costs one check per
        /// frame.
        /// </summary>
        IEnumerator Loader()
        {
            while (true)
            {
                var node = m_jobs.First;
                if (node != null)
                {
                    var job = node.Value;
                    // The job leaves the queue before its download starts, so Query no longer
                    // counts it as pending.
                    m_jobs.RemoveFirst();
                    yield return DownloadOnly(job.playerId, job.url);
                }
                yield return null;
            }
        }

        private delegate IEnumerator Download(long playerId, string url);

        IEnumerator DownloadOnly(long playerId, string url)
        {
            // Gives up after 5 seconds. On failure nothing is stored or fired, and the job is not
            // queued again.
            yield return DownloadManager.Inst().DownloadFileWithTimeout(url, 5f, (data, succeed)=> {
                if (succeed) {
                    var avatar = new Avatar { playerId = playerId, tex = data.texture };
                    m_avatars.Add(avatar);
                    onRead.Fire(playerId, avatar.tex);
                }
            });
        }

        public void QueryAndPersist(long playerId, string url)
        {
            if (string.IsNullOrEmpty(url))
                return;
            Query(playerId, url, DownloadOnly);
        }

        public Param2Actions<long, Texture2D> onRead = new Param2Actions<long, Texture2D>();
        public void QueryAndCache(long playerId, string url)
        {
            if (string.IsNullOrEmpty(url))
                return;
            Query(playerId, url, DownloadOnly);
        }

        void Query(long playerId, string url, Download download)
        {
            var avatar = m_avatars.Find(it => it.playerId == playerId);
            if (null != avatar)
            {
                // A cache hit fires synchronously, inside the caller's own call.
                onRead.Fire(playerId, avatar.tex);
                return;
            }

            // Linear scan over pending jobs. A player already queued keeps the first URL it was
            // given.
            for (var node = m_jobs.First; null != node; node = node.Next)
            {
                if (node.Value.playerId == playerId)
                    return;
            }
            m_jobs.AddLast(new Job { playerId = playerId, url = url });
        }

        private class Job
        {
            public long playerId;
            public string url;
        }
    }
}
