/*
 * Exercises the utility layer in-process after Boot.Init: object and byte-array pools, a
 * comparer-ordered heap, one-argument action lists, an interval timer, coroutines, level-filtered
 * logging, deflate, the 8-byte-key cipher and MD5 helpers, asset manifests and the downloader that
 * applies their differences, mdx key block encoding and the part-of-speech labels. Several tests
 * touch static state. Coroutine.manager is advanced by direct Update calls, and each new Logger
 * becomes Logger.Instance. For that reason the coroutine and logger tests stop or replace what
 * they start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Util;
using Xunit;

namespace Garderel.Tests
{
    public class UtilTests
    {
        public UtilTests()
        {
            Boot.Init();
        }

        /// <summary>
        /// Counts UnInitialize calls so the test can tell how many times disposing actually reset
        /// the object.
        /// </summary>
        class Pooled : AutoRelease
        {
            public int value;
            public int resets;
            public override void UnInitialize() { value = 0; ++resets; }
        }

        /// <summary>
        /// A yield instruction completed by hand; the test shows the manager keeps a coroutine at
        /// it while done is false.
        /// </summary>
        class Wait : IYieldInstruction
        {
            public bool done { get; set; }
        }

        // Pools, heap, event lists, timers.
        [Fact]
        public void PoolsHeapEventsAndTimersWork()
        {
            var a = PoolObj<Pooled>.Alloc();
            a.value = 7;
            a.Dispose();
            // The second Dispose must leave resets at 1, so only the first release runs
            // UnInitialize.
            a.Dispose();
            Assert.Equal(1, a.resets);
            // The freed object is the next one handed out, with value already cleared by
            // UnInitialize.
            Assert.Same(a, PoolObj<Pooled>.Alloc());
            Assert.Equal(0, a.value);

            byte[] bytes = PoolByteArrayAlloc.Alloc(3);
            // Requests are rounded up: 3 bytes come back as a 4-byte array, and after Free that
            // same array serves the next 4-byte request.
            Assert.Equal(4, bytes.Length);
            PoolByteArrayAlloc.Free(bytes);
            Assert.Same(bytes, PoolByteArrayAlloc.Alloc(4));
            // Zero length gives the shared Empty array, while a 5000-byte request comes back at
            // exactly 5000.
            Assert.Same(PoolByteArrayAlloc.Empty, PoolByteArrayAlloc.Alloc(0));
            Assert.Equal(5000, PoolByteArrayAlloc.Alloc(5000).Length);

            // The comparer puts the smallest first. Removing 7, found by predicate inside the
            // heap, must keep the heap ordered, so the pops come out ascending without it.
            var heap = new BinaryStack<int>((x, y) => x.CompareTo(y));
            foreach (int v in new[] { 5, 3, 9, 1, 7, 2, 8 }) heap.Add(v);
            heap.Remove(heap.Find(v => v == 7));
            var popped = new List<int>();
            while (heap.count > 0) popped.Add(heap.Pop());
            Assert.Equal(new[] { 1, 2, 3, 5, 8, 9 }, popped);

            var fired = new List<string>();
            var actions = new Param1Actions<string>();
            Action<string> first = s => fired.Add("a" + s);
            Action<string> second = null;
            // second removes itself while Fire runs, and first is added twice. Fire 1 gives a1
            // then b1, and Fire 2 gives only a2, so the repeated Add is ignored.
            second = s => { fired.Add("b" + s); actions.Rmv(second); };
            actions.Add(first);
            actions.Add(second);
            actions.Add(first);
            actions.Fire("1");
            actions.Fire("2");
            Assert.Equal(new[] { "a1", "b1", "a2" }, fired);

            // Elapsed ms accumulate against 100: 70 falls short, 70 + 60 = 130 reaches it and
            // returns true, and GetPassedMs reports 130 - 100 = 30.
            var refresher = new garderel.Refresher(100);
            Assert.False(refresher.Update(70));
            Assert.True(refresher.Update(60));
            Assert.Equal(30, refresher.GetPassedMs());
        }

        /// <summary>
        /// Covers three kinds of yield: null waits one Update, an IYieldInstruction waits until
        /// done, and a nested IEnumerator runs to its end before the outer one continues.
        /// </summary>
        IEnumerator Steps(List<string> log, Wait wait)
        {
            log.Add("start");
            yield return null;
            log.Add("after null");
            yield return wait;
            log.Add("after wait");
            yield return Inner(log);
            log.Add("end");
        }

        IEnumerator Inner(List<string> log)
        {
            log.Add("inner");
            yield return null;
            log.Add("inner end");
        }

        // A coroutine waits and resumes, one step per Update.
        [Fact]
        public void CoroutineWaitsAndResumes()
        {
            var log = new List<string>();
            var wait = new Wait();
            bool finished = false;
            var helper = new CoroutineHelper();
            // StartCoroutine only queues the coroutine. Nothing runs before the next manager
            // Update, and the callback runs once it completes.
            var c = helper.StartCoroutine(Steps(log, wait), () => finished = true);
            Assert.Empty(log);

            Coroutine.manager.Update();
            Assert.Equal(new[] { "start" }, log);
            // The second Update resumes after null and stops at wait; the third finds wait not
            // done and logs nothing.
            Coroutine.manager.Update();
            Coroutine.manager.Update();
            Assert.Equal(new[] { "start", "after null" }, log);
            Assert.True(helper.HasRunning());

            wait.done = true;
            // With done set, five Updates are enough to pass the wait, run Inner through its own
            // null yield and finish Steps.
            for (int i = 0; i < 5; ++i) Coroutine.manager.Update();
            Assert.Equal(new[] { "start", "after null", "after wait", "inner", "inner end", "end" }, log);
            Assert.True(finished);
            Assert.Equal(Coroutine.State.Done, c.state);
            Assert.False(helper.HasRunning());

            // StartCoroutineImmediate runs up to the first yield at once, and StopAll then marks
            // it Killed before it finishes.
            var killed = helper.StartCoroutineImmediate(Steps(log, wait));
            helper.StopAll();
            Assert.Equal(Coroutine.State.Killed, killed.state);
        }

        // A paused helper's coroutines stay where they are until it unpauses.
        [Fact]
        public void CoroutinePauseAllHoldsTheHelpersCoroutines()
        {
            var log = new List<string>();
            var helper = new CoroutineHelper();
            var c = helper.StartCoroutineImmediate(Steps(log, new Wait()));
            // The immediate start has already logged start, so the Update made while paused must
            // add nothing.
            helper.PauseAll();
            Coroutine.manager.Update();
            Assert.Equal(Coroutine.State.Paused, c.state);
            Assert.Equal(new[] { "start" }, log);

            helper.UnpauseAll();
            Coroutine.manager.Update();
            Assert.Equal(new[] { "start", "after null" }, log);
            // Kills the coroutine, which would otherwise stay waiting in the shared manager that
            // later tests update.
            helper.StopAll();
        }

        // The logger passes only the levels it was made with, and the newest one is Instance.
        [Fact]
        public void LoggerFiltersByLevel()
        {
            var before = Logger.Instance;
            try
            {
                var rec = new Recorder();
                // The mask combines flags and lets only Info and Error through. Each recorded line
                // is the level's initial followed by the message.
                var logger = new Logger(rec, LogLevel.Info | LogLevel.Error);
                Assert.Same(logger, Logger.Instance);
                logger.Debug("d");
                logger.Info("i");
                logger.Warn("w");
                logger.Error("e");
                logger.Fatal("f");
                Assert.Equal(new[] { "Ii", "Ee" }, rec.lines);
                // A logger made without a mask passes both Debug and Fatal.
                Assert.True(new Logger(rec).Check(LogLevel.Debug | LogLevel.Fatal));
            }
            finally
            {
                // Leaves a logger with no sink, passing Warn, Error and Fatal, as Instance for
                // whatever runs next.
                new Logger(null, LogLevel.Warn | LogLevel.Error | LogLevel.Fatal);
            }
        }

        // Zip, DES and MD5.
        [Fact]
        public void ZipDesAndMd5RoundTrip()
        {
            // The input is 200 copies of a 19-character phrase, 3800 bytes, so deflate must shrink
            // it below 380.
            byte[] text = Encoding.UTF8.GetBytes(string.Concat(System.Linq.Enumerable.Repeat("garderel lock-step ", 200)));
            byte[] packed = Zip.XDeflateNotSafe(text, 0, text.Length);
            Assert.True(packed.Length < text.Length / 10);
            Assert.Equal(text, Zip.XInflateNotSafe(packed, 0, packed.Length));
            // Inflating into a caller buffer too small for the 3800-byte result throws
            // OutOfMemoryException.
            Assert.Throws<OutOfMemoryException>(() => Zip.Inflate(packed, 0, packed.Length, new byte[100]));

            // Ciphertext comes in whole 8-byte blocks and decrypts back with the same key, while a
            // default-constructed Crypt does not recover the text.
            var des = new Crypt(new byte[] { 11, 22, 33, 44, 55, 66, 77, 88 });
            byte[] secret = des.Encrypt(text);
            Assert.NotEqual(text, secret);
            Assert.Equal(0, secret.Length % 8);
            Assert.Equal(text, des.Decrypt(secret));
            Assert.NotEqual(text, new Crypt().Decrypt(secret));

            byte[] abc = Encoding.ASCII.GetBytes("xabcx");
            // Bytes 1 to 3 and a MemoryStream over the same slice must hash alike. GetMd5_16 gives
            // the middle sixteen hex digits of that digest in upper case.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Crypt.GetMD5_32(abc, 1, 3));
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Crypt.GetMD5_32(new MemoryStream(abc, 1, 3)));
            Assert.Equal("3CD24FB0D6963F7D", Crypt.GetMd5_16("abc"));
        }

        // A folder entry, as zip tools write one, inflates to nothing and the next entry reads.
        [Fact]
        public void ZipFolderEntryInflatesEmpty()
        {
            var ms = new MemoryStream();
            // leaveOpen keeps ms usable after the archive is closed, so it can be rewound and read
            // back by SharpZipLib's ZipInputStream.
            using (var archive = new System.IO.Compression.ZipArchive(ms, System.IO.Compression.ZipArchiveMode.Create, true))
            {
                archive.CreateEntry("trees/");
                using (var w = new StreamWriter(archive.CreateEntry("trees/tower").Open())) w.Write("tower");
            }
            ms.Position = 0;
            using (var zip = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(ms))
            {
                // The first entry is the folder. Inflating it yields an empty array and leaves the
                // stream ready for the next entry.
                zip.GetNextEntry();
                Assert.Empty(Zip.XInflateNotSafe(zip));
                Assert.Equal("trees/tower", zip.GetNextEntry().Name);
                Assert.Equal("tower", Encoding.UTF8.GetString(Zip.XInflateNotSafe(zip)));
            }
        }

        static AssetMetaInfo Info(string name, byte[] data)
        {
            // The md5 is the lowercase 32-digit form that GetMD5_32 returns, and size is the byte
            // length, as the downloader checks them.
            return new AssetMetaInfo() { name = name, md5 = Crypt.GetMD5_32(data, 0, data.Length), size = data.Length };
        }

        // Manifests round-trip through their file form and diff by name, md5 and size.
        [Fact]
        public void ManifestRoundTripsAndDiffs()
        {
            var remote = new AssetMetaManifest("ui", new List<AssetMetaInfo>() {
                new AssetMetaInfo() { name = "a.ab", md5 = "1", size = 10 },
                new AssetMetaInfo() { name = "b.ab", md5 = "2", size = 20 },
                new AssetMetaInfo() { name = "c.ab", md5 = "3", size = 30 },
            });
            var ms = new MemoryStream();
            // A Write then Read through one stream must keep the entries' order and sizes; the
            // file name is the manifest name plus .assetInfo.
            remote.Write(ms);
            ms.Position = 0;
            var local = new AssetMetaManifest("ui");
            local.Read(ms);
            Assert.Equal("ui.assetInfo", local.meteInfoFile);
            Assert.Equal(new[] { "a.ab", "b.ab", "c.ab" }, local.hashs.ConvertAll(it => it.name));
            Assert.Equal(30, local.hashs[2].size);

            // b now differs by md5, c is gone and d is new. Remote minus local lists b and c;
            // local minus remote lists b and d.
            local.hashs[1].md5 = "old";
            local.hashs.RemoveAt(2);
            local.Update(new AssetMetaInfo() { name = "d.ab", md5 = "4", size = 40 });
            Assert.Equal(new[] { "b.ab", "c.ab" }, remote.Substract(local).ConvertAll(it => it.name));
            Assert.Equal(new[] { "b.ab", "d.ab" }, local.Substract(remote).ConvertAll(it => it.name));

            // Reading an empty stream leaves the three entries a, b and d in place.
            local.Read(new MemoryStream());
            Assert.Equal(3, local.hashs.Count);
        }

        class MemoryDownloader : IDownloader
        {
            /// <summary>
            /// Contents keyed by full URL. A missing URL calls errorHappen after one yield.
            /// </summary>
            public readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();

            public MemoryDownloader()
            {
                // Starts in Normal, so a run that hits no error ends with that code.
                code = Code.Normal;
            }

            public override IEnumerator DownloadFileWithTimeout(string URL, float timeOut, Stream os, Action errorHappen)
            {
                yield return null;
                byte[] data;
                if (files.TryGetValue(URL, out data)) os.Write(data, 0, data.Length);
                else errorHappen();
            }
        }

        /// <summary>
        /// Drives Coroutine.manager by hand until the enumerator completes, failing after 10
        /// seconds; the 1 ms sleep lets wall-clock time pass between Updates.
        /// </summary>
        static void Run(IEnumerator e)
        {
            bool finished = false;
            Coroutine.manager.StartCoroutine(e, false, () => finished = true);
            var until = DateTime.UtcNow.AddSeconds(10);
            while (!finished && DateTime.UtcNow < until)
            {
                Coroutine.manager.Update();
                System.Threading.Thread.Sleep(1);
            }
            Assert.True(finished);
        }

        // The downloader fetches what differs, checks md5, writes files and the new manifest.
        [Fact]
        public void DownloaderUpdatesLocalFiles()
        {
            string dir = Path.Combine(Path.GetTempPath(), "garderel-dl-" + Guid.NewGuid().ToString("N"));
            try
            {
                byte[] small = Encoding.UTF8.GetBytes("small asset");
                byte[] large = new byte[30000];
                // A fixed seed keeps the 30000-byte content, and so its md5, the same on every
                // run.
                new Random(5).NextBytes(large);
                var dl = new MemoryDownloader();
                dl.files["mem://res/s.ab"] = small;
                dl.files["mem://res/sub/l.ab"] = large;
                var remote = new AssetMetaManifest("res", new List<AssetMetaInfo>() { Info("s.ab", small), Info("sub/l.ab", large) });
                var local = new AssetMetaManifest("res");

                // Each listed entry is fetched from the base URL plus its name and written under
                // dir, creating the sub folder. It is also recorded in local, so afterwards the
                // diff is empty.
                Run(dl.Update(dir, local, "mem://res/", remote, remote.Substract(local)));
                Assert.Equal(IDownloader.Code.Normal, dl.code);
                Assert.Equal(small, File.ReadAllBytes(Path.Combine(dir, "s.ab")));
                Assert.Equal(large, File.ReadAllBytes(Path.Combine(dir, "sub/l.ab")));
                Assert.Empty(remote.Substract(local));
                var saved = new AssetMetaManifest("res");
                // Update also saved the new manifest as res.assetInfo in dir.
                using (var fs = File.OpenRead(Path.Combine(dir, "res.assetInfo"))) saved.Read(fs);
                Assert.Equal(2, saved.hashs.Count);

                var bad = new MemoryDownloader();
                bad.files["u/s.ab"] = small;
                // The listed md5 does not match the fetched bytes, so the code is CheckSumError
                // and the s.ab already on disk stays as it was.
                var wrong = new List<AssetMetaInfo>() { new AssetMetaInfo() { name = "s.ab", md5 = "00", size = small.Length } };
                Run(bad.Update(dir, new AssetMetaManifest("res"), "u/", remote, wrong));
                Assert.Equal(IDownloader.Code.CheckSumError, bad.code);
                Assert.Equal(small, File.ReadAllBytes(Path.Combine(dir, "s.ab")));

                var missing = new MemoryDownloader();
                // Nothing is stored for u/gone.ab, so errorHappen fires and the code becomes
                // ReadError.
                Run(missing.Update(dir, new AssetMetaManifest("res"), "u/", remote, new List<AssetMetaInfo>() { Info("gone.ab", small) }));
                Assert.Equal(IDownloader.Code.ReadError, missing.code);

                var escape = new MemoryDownloader();
                escape.files["u/../x.ab"] = small;
                // A name that leads out of dir ends in WriteError, and no file appears beside dir.
                Run(escape.Update(dir, new AssetMetaManifest("res"), "u/", remote, new List<AssetMetaInfo>() { Info("../x.ab", small) }));
                Assert.Equal(IDownloader.Code.WriteError, escape.code);
                Assert.False(File.Exists(Path.Combine(dir, "../x.ab")));
            }
            finally
            {
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
        }

        class KeyBlock : mdx._MdxKeyBlock
        {
            public KeyBlock(List<mdx._OffsetTableEntry> table, int compression, string version) : base(table, compression, version) { }
            /// <summary>
            /// Exposes the block's compressed data from the base class for byte-level checks.
            /// </summary>
            public byte[] Data { get { return _comp_data; } }
        }

        static mdx._OffsetTableEntry Entry(string key, long offset)
        {
            byte[] k = Encoding.UTF8.GetBytes(key);
            // key_len counts the key without its trailing zero, which only key_null carries.
            return new mdx._OffsetTableEntry() { key = k, key_null = Encoding.UTF8.GetBytes(key + "\0"), key_len = k.Length, offset = offset };
        }

        // An mdx key block writes its entries and its index entry with the sizes of its data.
        [Fact]
        public void MdxKeyBlockWritesIndexAndEntries()
        {
            var table = new List<mdx._OffsetTableEntry>() { Entry("apple", 0), Entry("pear", 300) };
            var block = new KeyBlock(table, 0, "2.0");
            // In version 2.0 an entry is an 8-byte offset plus the zero-terminated key: apple
            // takes 8 + 6 = 14 and pear 8 + 5 = 13. They follow an 8-byte header whose first four
            // bytes are 0 for compression 0.
            Assert.Equal(8 + 6, block._len_block_entry(table[0]));
            byte[] data = block.Data;
            Assert.Equal(8 + 14 + 13, data.Length);
            Assert.Equal(new byte[] { 0, 0, 0, 0 }, data[0..4]);
            // Pear's offset 300 is stored big-endian as 0x012c, followed by its key.
            Assert.Equal(new byte[] { 0, 0, 0, 0, 0, 0, 1, 0x2c }, data[(8 + 14)..(8 + 22)]);
            Assert.Equal((byte)'p', data[8 + 22]);

            var ms = new MemoryStream();
            block.getindex_entry(new RawStream(ms));
            var index = new List<byte>();
            // The expected index holds the entry count in 8 bytes, then each of the two keys with
            // a 2-byte length and zero terminator, then the stored size 35 and the unpacked size
            // 27 (14 + 13), each in 8 bytes.
            index.AddRange(new byte[] { 0, 0, 0, 0, 0, 0, 0, 2, 0, 5 });
            index.AddRange(Encoding.UTF8.GetBytes("apple\0"));
            index.AddRange(new byte[] { 0, 4 });
            index.AddRange(Encoding.UTF8.GetBytes("pear\0"));
            index.AddRange(new byte[] { 0, 0, 0, 0, 0, 0, 0, 35, 0, 0, 0, 0, 0, 0, 0, 27 });
            Assert.Equal(index.ToArray(), ms.ToArray());
            Assert.Equal(index.ToArray(), block.get_index_entry());

            // Version 1.2 uses 4-byte offsets, so apple takes 4 + 6. With compression 2 the first
            // data byte is 2, and the data after the 8-byte header inflates to 10 + 9 = 19 bytes,
            // with pear's offset at 10..14.
            var old = new KeyBlock(table, 2, "1.2");
            Assert.Equal(4 + 6, old._len_block_entry(table[0]));
            Assert.Equal(2, old.Data[0]);
            byte[] plain = Zip.XInflateNotSafe(old.Data, 8, old.Data.Length - 8);
            Assert.Equal(4 + 6 + 4 + 5, plain.Length);
            Assert.Equal(new byte[] { 0, 0, 1, 0x2c }, plain[10..14]);
        }

        // The word-class labels, each once, in the order the word lists use.
        [Fact]
        public void PartsOfSpeechAreDistinct()
        {
            // Sixteen labels, all distinct, with N first and ABBR last.
            Assert.Equal(16, new HashSet<string>(PartsSpeech.parts).Count);
            Assert.Equal(PartsSpeech.N, PartsSpeech.parts[0]);
            Assert.Equal(PartsSpeech.ABBR, PartsSpeech.parts[15]);
        }
    }
}
