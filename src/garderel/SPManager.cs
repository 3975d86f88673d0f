/*
 * Keeps a list of SoundParam entries that is loaded from and saved to JSON and searched in list
 * order by a predicate. Separately, a static method parses UTF-8 bytes as XML into soundXml and
 * logs a failure instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DeJson;
using Util;

namespace garderel
{
    /// <summary>
    /// 音效（配置）数据
    /// </summary>
    public class SPManager : ISerializable
    {
        public List<SoundParam> sparams = new List<SoundParam>();

        /// <summary>
        /// Linear scan: the first match in list order wins, and null means none matched.
        /// </summary>
        public SoundParam Find(Predicate<SoundParam> match)
        {
            for (int i = 0; i < sparams.Count; ++i)
            {
                var it = sparams[i];
                if (match(it))
                    return it;
            }
            return null;
        }

        #region 序列化接口
        /// <summary>
        /// 读取
        /// </summary>
        public void Read(IStream os)
        {
        }

        /// <summary>
        /// 写入
        /// </summary>
        public void Write(IStream os)
        {
        }

        public void FromJson(string jsonString)
        {
            var list = Serializer.Read<List<SoundParam>>(jsonString);
            // A null parse result leaves the current list in place.
            if (list != null)
                sparams = list;
        }

        public string SaveToJson()
        {
            return Serializer.Write(sparams);
        }

        /// <summary>
        /// The document that LoadFromMemory parsed last; a failed parse keeps the one before.
        /// </summary>
        public static XMLNode soundXml { get; private set; }

        /// <summary>
        /// 从内存配置文件中加载
        /// </summary>
        public static void LoadFromMemory(byte[] bytes)
        {
            try
            {
                var SoundXML = Encoding.UTF8.GetString(bytes);
                soundXml = new XMLParser().Parse(SoundXML);
            }
            catch (Exception e)
            {
                // Callers are not told of the failure; only the log records it.
                Logger.Instance.Error(e.Message, e);
            }
        }

        #endregion

    }
}
