using System;
using System.Collections;
using System.IO;
using Util;

namespace garderel.LSharpScript
{
    /// <summary>
    /// Downloads one file from the update address into a local file, checking its md5, while the
    /// frame shows the progress.
    /// </summary>
    public class DownloadFileFrame : GuiFrame
    {
        class WWWDownloader : IDownloader
        {
            public WWWDownloader() { code = Code.Normal; }

            public override IEnumerator DownloadFileWithTimeout(string URL, float timeOut, Stream os, Action errorHappen)
            {
                bool ok = false;
                yield return DownloadManager.Inst().DownloadFileWithTimeout(URL, timeOut, (www, succeed) =>
                {
                    if (ok = succeed) os.Write(www.bytes, 0, www.bytes.Length);
                });
                if (!ok) errorHappen();
            }
        }

        readonly CoroutineHelper m_cor = new CoroutineHelper();

        public IDownloader.Code code { get; private set; }

        /// <summary>
        /// done is called once the file is in place; a failure leaves the frame up with its code.
        /// </summary>
        public void Download(AssetMetaInfo info, string localFile, Action done)
        {
            m_cor.StartCoroutine(Run(info, localFile, done));
        }

        IEnumerator Run(AssetMetaInfo info, string localFile, Action done)
        {
            var downloader = new WWWDownloader();
            yield return downloader.DownloadAndPersist(localFile, GamePath.debug.updateURL + info.name, info.md5, info.size);
            code = downloader.code;
            if (code != IDownloader.Code.Normal) yield break;
            Singleton<GuiManager>.Inst().HideFrame(this);
            done();
        }
    }
}
