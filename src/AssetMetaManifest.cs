/*
 * Keeps a per-bundle list of asset records (name, MD5 string and size) that can be written to and
 * read from a binary stream, compared against another manifest and updated by name. Write and Read
 * share one layout: an Int32 count, then for each record its name, MD5 and size. A change to one
 * side must be mirrored in the other. Substract and Update match records by name, and the metadata
 * file name is the bundle name plus the postfix.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Util;


/// <summary>
/// 资源元信息
/// </summary>
public class AssetMetaInfo
{
    /// <summary>
    /// 资源名
    /// </summary>
    public string name;
    /// <summary>
    /// 资源Md5
    /// </summary>
    public string md5;
    /// <summary>
    /// 资源尺寸
    /// </summary>
    public int size;
}

/// <summary>
/// 资源元信息集合
/// </summary>
public class AssetMetaManifest
{
    /// <summary>
    /// 后缀名
    /// </summary>
    public const string postfix = ".assetInfo";
    /// <summary>
    /// Bundle名
    /// </summary>
    public string name { get; private set; }
    /// <summary>
    /// 元信息文件名
    /// </summary>
    public string meteInfoFile { get; private set; }
    /// <summary>
    /// 元信息列表
    /// </summary>
    public List<AssetMetaInfo> hashs { get; private set; }

    /// <summary>
    /// 简单构造
    /// </summary>
    public AssetMetaManifest(string name)
    {
        this.name = name;
        this.meteInfoFile = name + postfix;
        this.hashs = new List<AssetMetaInfo>();
    }

    /// <summary>
    /// 构造
    /// </summary>
    public AssetMetaManifest(string name, List<AssetMetaInfo> hashs)
    {
        this.name = name;
        this.meteInfoFile = name + postfix;
        // The list is stored by reference, so changes made through either holder are seen by both.
        this.hashs = hashs;
    }

    /// <summary>
    /// 写入元素据文件
    /// </summary>
    public void Write(Stream stream)
    {
        using (CodeStream os = new CodeStream(stream))
        {
            os.WriteInt32(hashs.Count);
            for (int i = 0; i < hashs.Count; i++)
            {
                os.WriteString(hashs[i].name);
                os.WriteString(hashs[i].md5);
                os.WriteInt32(hashs[i].size);
            }
        }
    }

    /// <summary>
    /// 读取元素据文件
    /// </summary>
    public void Read(Stream ms)
    {
        // An empty stream leaves the current records untouched; otherwise they are cleared and
        // replaced by what is read.
        if (ms.Length <= 0) return;

        using (CodeStream os = new CodeStream(ms))
        {
            hashs.Clear();
            int count = os.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                AssetMetaInfo info = new AssetMetaInfo();
                info.name = os.ReadString();
                info.md5 = os.ReadString();
                info.size = os.ReadInt32();
                hashs.Add(info);
            }
        }
    }

    /// <summary>
    /// 依据MD5查找差异集合
    /// </summary>
    public List<AssetMetaInfo> Substract(AssetMetaManifest child)
    {
        // Collects the records of this manifest that the child lacks by name or holds with another
        // MD5 or size; records only in the child are left out. With A(md5 x) and B here and only
        // A(md5 y) in the child, both A and B come back.
        var ret = new List<AssetMetaInfo>();
        for (int i = 0; i < hashs.Count; i++)
        {
            var item = hashs[i];
            var a = child.hashs.Find(it => it.name == item.name);
            if (null == a || a.md5 != item.md5 || a.size != item.size)
            {
                ret.Add(item);
            }
        }
        return ret;
    }

    /// <summary>
    /// 更新资源元信息
    /// </summary>
    public void Update(AssetMetaInfo info)
    {
        // Replaces the first record with the same name, otherwise appends the new record.
        int idx = this.hashs.FindIndex(it => it.name == info.name);
        if (idx >= 0)
        {
            this.hashs[idx] = info;
        }
        else
        {
            this.hashs.Add(info);
        }
    }

}
