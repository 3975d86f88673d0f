/*
 * Abstract base for an asset updater built from IEnumerator coroutines. Update walks a list of
 * changed assets and fetches each one through the subclass's DownloadFileWithTimeout. It then
 * checks the MD5, writes the file under the local folder, and finally saves the remote manifest.
 * Results are reported through code and downloadState, whose setters fire onCode and
 * onDownloadState. Update does nothing unless code is already Normal, and any step that sets
 * another code ends the run. Large files are written on a thread-pool worker while the enumerator
 * yields null until the worker is done.
 */
using System;
using System.IO;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using Util;

namespace Util {
	public abstract class IDownloader {
		public enum Code {
			Unknown = 0,
			Normal,
			ReadError,
			CheckSumError,
			WriteError,
			InvalidClient
		}

		public enum State {
			Unknown = 0,
			Checking,
			Downloading,
			Complete
		}

		public ParamActions onDownloadState = new ParamActions();
		public ParamActions onCode = new ParamActions();

		public enum DownloadState {
			Unknown = 0,
			Download,
			CheckSum,
			Save,
		}

		protected State m_state = State.Unknown;
		protected DownloadState  m_downloadState = DownloadState.Unknown;
		protected Code m_code = Code.Unknown;

		public State state { get { return m_state; } }
		public DownloadState downloadState { get { return m_downloadState; } protected set { m_downloadState = value; onDownloadState.Fire(); } }
		public Code code { get { return m_code; } protected set { m_code = value; onCode.Fire(); } }
		public RangeValue progress;
		public int GetUpSize(List<AssetMetaInfo> ups) {
			int total = 0;
			for (int i = 0; i < ups.Count; ++i)
				total += ups[i].size;
			return total;
		}

		public IEnumerator Update(string localPath, AssetMetaManifest local, string remotePath, AssetMetaManifest remote, List<AssetMetaInfo> ups) {
			if (code != Code.Normal)
				yield break;

			if (ups.Count > 0) {
				for (int i = 0; i < ups.Count; ++i) {
					var up = ups[i];
					string target = Path.Combine(localPath, up.name);
					// Names that resolve outside localPath, such as ones with '..' segments, stop
					// the run with WriteError before anything is fetched.
					if (!IsInsideFolder(localPath, target)) {
						code = Code.WriteError;
						break;
					}
					yield return DownloadAndPersist(target, remotePath + up.name, up.md5, up.size);
					// The local manifest is updated per file only after that file is saved, so a
					// failed run leaves it describing just the files already written.
					if (code == Code.Normal) {
						local.Update(up);
					} else {
						break;
					}
				}
				// The remote manifest is saved only when every listed file succeeded. With an
				// empty list nothing at all is written.
				if (code == Code.Normal) {
					string metaPath = Path.Combine(localPath, remote.meteInfoFile);
					if (IsInsideFolder(localPath, metaPath)) {
						SaveMeta(metaPath, remote);
					} else {
						code = Code.WriteError;
					}
				}
			}
		}

		private static bool IsInsideFolder(string basePath, string path) {
			// An empty base path means the current directory. A trailing separator is added so
			// that a sibling such as "data2" does not count as inside "data".
			string root = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath);
			if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
				root += Path.DirectorySeparatorChar;
			string full = Path.GetFullPath(path);
			return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
		}



		/// <summary>
		/// The manifest is serialized to memory first, and only bytes up to Position are written,
		/// because GetBuffer returns the whole internal buffer including unused capacity.
		/// </summary>
		protected void SaveMeta(string fullPath, AssetMetaManifest now) {
			if (File.Exists(fullPath))
				File.Delete(fullPath);

			using (MemoryStream ms = new MemoryStream()) {
				now.Write(ms);
				FileStream fs = File.Open(fullPath, FileMode.CreateNew);
				fs.Write(ms.GetBuffer(), 0, (int)ms.Position);
				fs.Close();
			}
		}

		public IEnumerator DownloadAndPersist(string finalFilePath, string url, string md5, int resSize = 0) {

			BlockStream os = new BlockStream(1024);

			// A failure the subclass reports through the callback becomes ReadError, and the
			// method returns before touching the disk.
			yield return DownloadFileWithTimeout(url,
				5f, os, 
				() => {
					code = Code.ReadError;
				});
			if (code != Code.Normal)
				yield break;

			// Backslashes become forward slashes before the parent directory is derived and
			// created.
			finalFilePath = finalFilePath.Replace('\\', '/');
			string parentFolder = Path.GetDirectoryName(finalFilePath);
			if (!string.IsNullOrEmpty(parentFolder) && !Directory.Exists(parentFolder)) {
				Directory.CreateDirectory(parentFolder);
			}
			// Payloads under 10240 bytes are verified and written inline. Larger ones are written
			// by a SaveFile worker so the enumerator keeps yielding. An empty md5 skips
			// verification.
			if (os.Length < 1024 * 10) {
	            os.Seek(0, SeekOrigin.Begin);
	            if (string.IsNullOrEmpty(md5) || md5 == Crypt.GetMD5_32(os)) {
	                os.Seek(0, SeekOrigin.Begin);
	                if (File.Exists(finalFilePath)) File.Delete(finalFilePath);
	                using (FileStream fs = File.Open(finalFilePath, FileMode.CreateNew)) {
	                    os.Visit((buffer, count) => fs.Write(buffer, 0, count));
	                }
					os.Close();

	            } else {
	                 code = Code.CheckSumError;
	            }
			} else {
				os.Seek(0, SeekOrigin.Begin);
				if (string.IsNullOrEmpty(md5) || md5 == Crypt.GetMD5_32(os)) {
					downloadState = DownloadState.Save;
					os.Seek(0, SeekOrigin.Begin);
					if (File.Exists(finalFilePath)) File.Delete(finalFilePath);
					var saveFile = new SaveFile(os, finalFilePath);
					yield return AsyncProcess(saveFile);
					// The worker's status becomes the result: Normal, or WriteError if the write
					// threw.
					code = saveFile.status;
				} else {
					code = Code.CheckSumError;
				}
			}
		}

		private class CaculateMd5 : IThreadCallBack {
			byte[] m_bytes;
			public volatile string md5;
			public CaculateMd5(byte[] bytes) {
				m_bytes = bytes;
			}
			public void Work(object x) {
				md5 = Crypt.GetMD5_32(m_bytes, 0, m_bytes.Length);
			}
			public bool done { get { return md5 != null; } }
		}

		/// <summary>
		/// Writes either a byte array or a BlockStream to fullPath. status is volatile because it
		/// is set on a pool thread and polled by the enumerator, and it stays Unknown until Work
		/// ends.
		/// </summary>
		private class SaveFile : IThreadCallBack {
			byte[] bytes;
			BlockStream os;
			string fullPath;

			public volatile Code status;
			public SaveFile(byte[] bytes, string fullPath) {
				this.bytes = bytes;
				this.os = null;
				this.fullPath = fullPath;
			}
			public SaveFile(BlockStream os, string fullPath) {
				this.os = os;
				this.bytes = null;
				this.fullPath = fullPath;
			}
			public void Work(object x) {
				status = Code.Unknown;
				try {
					if (this.bytes != null)
						File.WriteAllBytes(this.fullPath, this.bytes);
					else {
						// CreateNew throws if the file exists, which is why callers delete it
						// first. Any such throw is caught below as WriteError.
						using (FileStream fs = File.Open(fullPath, FileMode.CreateNew)) {
							os.Visit((buffer, count) => fs.Write(buffer, 0, count));
						}
					}
					status = Code.Normal;
				} catch (Exception e) {
					Logger.Instance.Error(e.Message, e);
					status = Code.WriteError;
				}
			}
			public bool done { get { return status != Code.Unknown; } }
		}

		private interface IThreadCallBack {
			void Work(object x);
			bool done { get; }
		}

		/// <summary>
		/// The worker runs on the thread pool, and the enumerator must keep being advanced for this
		/// loop to see done.
		/// </summary>
		private IEnumerator AsyncProcess(IThreadCallBack calback) {
			ThreadPool.QueueUserWorkItem(calback.Work, calback);
			while (!calback.done)
				yield return null;
		}

		/// <summary>
		/// Subclasses fetch URL into os and call errorHappen on failure.
		/// </summary>
		public abstract IEnumerator DownloadFileWithTimeout(string URL, float timeOut, Stream os, Action errorHappen);
    }
}
