/*
 * Keeps one instance of each registered config table and moves their contents between formats. The
 * constructor registers the tables; SaveBinaryZipFile writes each non-empty table's binary form
 * into a zip entry named after its class, and LoadBinaryZipFile reads such an archive back,
 * matching entries to tables by that name through GetTable. LoadTextFiles fills tables from text
 * looked up by class name instead. A table with no matching input is left as it was, and the
 * caller's ICfgSerializer is passed on to each table's Write or Read.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Util;
using ICSharpCode.SharpZipLib.Zip;

namespace garderel.tab
{
    public sealed class CSVTableManager : CSingleton<CSVTableManager>, Util.ICfgBinaryRead
    {
        /// <summary>
        /// Registration order is the order tables are written to the zip and filled from text;
        /// GetTable returns the first table whose class name matches, so class names must be
        /// distinct for each table to be reachable.
        /// </summary>
        public List<config.ITableBase> tables = new List<config.ITableBase>();

        public CSVTableManager()
        {
            tables.Add(new function());
            tables.Add(new guide());
            tables.Add(new guideCfg());
            tables.Add(new dialog());
            tables.Add(new emotion());
            tables.Add(new player());
            tables.Add(new playerExp());
            tables.Add(new matrix());
            tables.Add(new attrTemplate());
            tables.Add(new spellPool());
            tables.Add(new tokenConvert());
            tables.Add(new effect());
            tables.Add(new skill());
            tables.Add(new skillDisplay());
            tables.Add(new talent());
            tables.Add(new glory());
            tables.Add(new skiLive());
            tables.Add(new monsterAi());
            tables.Add(new obj());
            tables.Add(new monsterEmitter());
            tables.Add(new mapWave());
            tables.Add(new question());
            tables.Add(new map());
            tables.Add(new array());
            tables.Add(new pathPoint());
            tables.Add(new pathLine());
            tables.Add(new fightEvaluate());
            tables.Add(new drop());
            tables.Add(new item());
            tables.Add(new shop());
            tables.Add(new achieve());
            tables.Add(new fcondtion());
            tables.Add(new task());
            tables.Add(new activity());
            tables.Add(new pvpWeek());
            tables.Add(new pvpSeason());
            tables.Add(new attr());
            tables.Add(new objRes());
            tables.Add(new effectResId());
            tables.Add(new messageTip());
            tables.Add(new quiz());
            tables.Add(new replyRace());
            tables.Add(new quality());
            tables.Add(new robot());
            tables.Add(new robotAI());
            tables.Add(new robotDiff());
            tables.Add(new robotChat());
            tables.Add(new rankAward());
            tables.Add(new sign());
            tables.Add(new signAuto());
            tables.Add(new name());
            tables.Add(new illegal());
            tables.Add(new knowType());
            tables.Add(new knowSyntax());
            tables.Add(new knowSyntaxStudy());
            tables.Add(new knowAward());
            tables.Add(new gmapdef());
            tables.Add(new resist());
            tables.Add(new hangUp());
            tables.Add(new hangUpEvent());
            tables.Add(new hangUpLog());
            tables.Add(new mail());
            tables.Add(new tts());
            tables.Add(new skin());
            tables.Add(new jiban());
            tables.Add(new revent());
            tables.Add(new heroFree());
            tables.Add(new recommend());
        }

        /// <summary>
        /// Builds the whole archive in memory and writes it to path in one call at the end, so an
        /// exception part way leaves any existing file at path untouched.
        /// </summary>
        public void SaveBinaryZipFile(string path, Util.ICfgSerializer tos)
        {
            var ms = new MemoryStream();
            using (var zipOt = new ZipOutputStream(ms))
            {
                for (int i = 0; i < tables.Count; ++i)
                {
                    var table = tables[i];
                    // Empty tables get no entry; on load, their absence just means GetTable is
                    // never asked for them.
                    if (table.count <= 0)
                        continue;

                    var xfrom = new MemoryStream();
                    RawStream writer = new RawStream(xfrom);
                    table.Write(writer, tos);

                    // The entry name is the bare class name without an extension, the same text
                    // GetTable compares against.
                    var ze = new ZipEntry(tables[i].GetType().Name);
                    ze.DateTime = System.DateTime.Now;
                    ze.Size = xfrom.Length;
                    zipOt.PutNextEntry(ze);
                    // GetBuffer can be longer than the data written, so the write is bounded by
                    // the stream's Length.
                    zipOt.Write(xfrom.GetBuffer(), 0, (int)xfrom.Length);
                    zipOt.CloseEntry();
                    zipOt.Flush();
                }
            }
            ms.Flush();
            File.WriteAllBytes(path, ms.ToArray());
            ms.Dispose();
        }

        /// <summary>
        /// Reads each zip entry, finds its table from the entry's file name and lets that table
        /// read the inflated bytes; entries with no matching table are skipped.
        /// </summary>
        public void LoadBinaryZipFile(byte[] bytes, Util.ICfgSerializer tos)
        {
            var ms = new MemoryStream(bytes);
            using (var zipIn = new ZipInputStream(ms))
            {
                ZipEntry f = null;
                while ((f = zipIn.GetNextEntry()) != null)
                {
                    // Only the last path segment counts, so an entry named data/skill.bytes
                    // matches the same table as skill.
                    var names = f.Name.Split('/');
                    var table = GetTable(names[names.Length - 1]);
                    if (table == null)
                        continue;
                    var len = Util.Zip.InflateNotSafe(zipIn);
                    // The reader covers only the first len bytes of the static Zip.dangers_4M
                    // array, the same array on every pass, and Read runs to completion before the
                    // loop fetches the next entry.
                    var reader = new RawStream(new MemoryStream(Zip.dangers_4M, 0, len));
                    table.Read(reader, tos);
                }
            }
        }

        /// <summary>
        /// Fills each table from the text read gives for its class name, or leaves it as it is
        /// when read gives null. The text has a meta row and a header row before the data.
        /// </summary>
        public void LoadTextFiles(Func<string, byte[]> read)
        {
            for (int i = 0; i < tables.Count; ++i)
            {
                var bytes = read(tables[i].GetType().Name);
                if (bytes != null)
                    ((Util.ICSVSerializer)tables[i]).UnMarsh(config.CSVHelper.linesConverter("txt", bytes), 2);
            }
        }

        /// <summary>
        /// Cuts the name at its first dot and compares the rest to class names case-sensitively:
        /// skill.bytes finds skill, and an unknown name returns null.
        /// </summary>
        public config.ITableBase GetTable(string name)
        {
            var tmp = name.Split('.')[0];
            var idx = tables.FindIndex(it => it.GetType().Name == tmp);
            if (idx >= 0)
                return tables[idx];
            return null;
        }
    }
}
