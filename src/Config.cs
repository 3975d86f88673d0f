/*
 * Defines word classes that hold lists of two-string pairs, plus a school, area and grade
 * catalogue. Each record is written and read field by field through Util.IStream. The Save and
 * Load helpers wrap a raw stream in a CodeStream, put a record count first and close the
 * CodeStream when done; the Load helpers append to the list they are given. LSAG packs school,
 * area and grade into one int that serves as a key and builds file names. Language keeps an
 * AssetMetaManifest in memory: LoadLocalMeta fills it, UpdateLocalMeta edits it and SaveLocalMeta
 * writes it to a file under localPath.
 */
using System.Collections.Generic;

public class WordKnow
{
    public string english;
    public string chinese;

    /// <summary>
    /// Returns false as soon as a space, tab or '=' appears, so "ice cream" fails and an empty
    /// string passes; a null argument throws on english.Length.
    /// </summary>
    public static bool Valid(string english)
    {
        for(int i = 0; i < english.Length; i++)
        {
            char c = english[i];
            if(c == ' ' || c == '\t' || c == '=')
            {
                return false;
            }
        }
        return true;
    }
}

public class WordClass : Util.ISerializable
{
    [Util.PrimaryKey]
    public int id;
    public string name;

    [Util.ExcelX2]
    public List<WordKnow> words;

    /// <summary>
    /// The layout is id, name, word count, then english and chinese for each word; Read must
    /// consume the same order, and a null words list throws here.
    /// </summary>
    public void Write(Util.IStream os)
    {
        os.WriteInt32(id);
        os.WriteString(name);
        os.WriteInt32(words.Count);
        for(var i = 0; i < words.Count; i++)
        {
            var word = words[i];
            os.WriteString(word.english);
            os.WriteString(word.chinese);
        }
    }

    /// <summary>
    /// Replaces words with a fresh list rather than appending, so a reused instance holds only what
    /// this read produced.
    /// </summary>
    public void Read(Util.IStream os)
    {
        id = os.ReadInt32();
        name = os.ReadString();
        var count = os.ReadInt32();
        words = new List<WordKnow>();
        for(var i = 0; i < count; i++)
        {
            var word = new WordKnow();
            word.english = os.ReadString();
            word.chinese = os.ReadString();
            words.Add(word);
        }
    }

    public static void SaveClasses(List<WordClass> classes, System.IO.Stream o)
    {
        var os = new Util.CodeStream(o);
        os.WriteInt32(classes.Count);
        for (var i = 0; i < classes.Count; i++)
        {
            classes[i].Write(os);
        }
        os.Close();
    }

    /// <summary>
    /// Appends to classes without clearing it, so loading into a filled list keeps the old entries.
    /// </summary>
    public static void LoadClasses(List<WordClass> classes, System.IO.Stream o)
    {
        var os = new Util.CodeStream(o);
        var count = os.ReadInt32();
        for (var i = 0; i < count; i++)
        {
            var wk = new WordClass();
            wk.Read(os);
            classes.Add(wk);
        }
        os.Close();
    }
}

public class Language
{
    public class MetaFile
    {
        public int langId;
        public string file;
        public string path;
    }

    /// <summary>
    /// Packs school into bits 16 to 23, area into 8 to 15 and grade into 0 to 7 of one uint, and
    /// the int conversion keeps the top byte zero: Make(0, 3, 2, 1) gives 0x030201, which is
    /// 197121.
    /// </summary>
    public struct LSAG
    {
        public const int english = 0;

        private uint m_v;
        /// <summary>
        /// Always reads 0 and ignores writes, so the language byte plays no part in equality,
        /// hashing or FileName.
        /// </summary>
        public byte l
        {
            get { return 0; }
            set { }
        }
        public byte school
        {
            get { return (byte)((m_v >> 16) & 0xff); }
            set { m_v = ((uint)value << 16) | (m_v & 0xff00ffff); }
        }
        public byte area
        {
            get { return (byte)((m_v >> 8) & 0xff); }
            set { m_v = ((uint)value << 8) | (m_v & 0xffff00ff); }
        }
        public byte grade
        {
            get { return (byte)((m_v >> 0) & 0xff); }
            set { m_v = ((uint)value << 0) | (m_v & 0xffffff00); }
        }

        public static implicit operator int(LSAG x)
        {
            return (int)x.m_v;
        }

        /// <summary>
        /// Keeps only the low 24 bits, so 0x7F030201 becomes school 3, area 2, grade 1.
        /// </summary>
        public static implicit operator LSAG(int x)
        {
            return new LSAG { m_v = (uint)(0xffffff & x)};
        }

        /// <summary>
        /// True only when both school and area are non-zero; grade is not checked, so Make(0, 3, 0,
        /// 5) converts to false.
        /// </summary>
        public static implicit operator bool(LSAG x)
        {
            return x.school != 0 && x.area != 0;
        }

        public static bool operator ==(LSAG x, LSAG y)
        { 
            return x.m_v == y.m_v;
        }

        public static bool operator !=(LSAG x, LSAG y)
        {
            return !(x.m_v == y.m_v);
        }

        public override int GetHashCode()
        {
            return (int)this.m_v;
        }

        public override bool Equals(object obj)
        {
            if(obj is LSAG)
            {
                return this.m_v == ((LSAG)obj).m_v;
            }
            return false;
        }

        public override string ToString()
        {
            return m_v.ToString("x");
        }

        /// <summary>
        /// Builds l_school_area.zip with l always 0, so school 3, area 2, grade 1 gives 0_3_2.zip
        /// and every grade of one area shares a file name.
        /// </summary>
        public string FileName()
        {
            return new System.Text.StringBuilder().Append(l).Append('_').Append(school).Append('_').Append(area).Append(".zip").ToString();
        }

        /// <summary>
        /// Reverses FileName: 0_3_2.zip splits into 0, 3 and 2.zip, the last part loses its
        /// four-character suffix, and the result is school 3, area 2, grade 0. Fewer than three
        /// parts or a non-numeric part throws.
        /// </summary>
        public static LSAG Parse(string fileName)
        {
            var temp = System.IO.Path.GetFileName(fileName).Split(new char[] { '_' });
            var l = int.Parse(temp[0]);
            var s = int.Parse(temp[1]);
            var a = int.Parse(temp[2].Substring(0, temp[2].Length - ".zip".Length));
            return Make(l, s, a, 0);
        }
    }

    public string localPath
    {
        get { return m_localPath; }
    }

    public AssetMetaManifest localInfos
    {
        get { return m_localInfos; }
    }

    public List<School> remoteInfos
    {
        get { return m_remoteInfos; }
    }

    private string m_localPath;
    private AssetMetaManifest m_localInfos;
    private List<School> m_remoteInfos = new List<School>();


    public Language(string localPath)
    {
        m_localPath = localPath;
        m_localInfos = new AssetMetaManifest(string.Empty);
    }

    public class Grade : Util.ISerializable
    {
        public int grade;
        public string name;
        public string file;
        public int cls;

        public void Write(Util.IStream os)
        {
            os.WriteInt32(grade);
            os.WriteString(name);
            os.WriteString(file);
            os.WriteInt32(cls);
        }

        public void Read(Util.IStream os)
        {
            grade = os.ReadInt32();
            name = os.ReadString();
            file = os.ReadString();
            cls = os.ReadInt32();
        }
    }

    public class Area : Util.ISerializable
    {
        public int area;
        public string name;
        public string file;
        public string md5;
        public int size;
        public Grade[] grades;



        /// <summary>
        /// Field order must match Read below: area, name, file, md5, size, grade count, then each
        /// Grade; grades must be non-null.
        /// </summary>
        public void Write(Util.IStream os)
        {
            os.WriteInt32(area);
            os.WriteString(name);
            os.WriteString(file);
            os.WriteString(md5);
            os.WriteInt32(size);
            os.WriteInt32(grades.Length);
            for (int i = 0; i < grades.Length; i++)
            {
                grades[i].Write(os);
            }
        }

        public void Read(Util.IStream os)
        {
            area = os.ReadInt32();
            name = os.ReadString();
            file = os.ReadString();
            md5 = os.ReadString();
            size = os.ReadInt32();
            var len = os.ReadInt32();
            grades = new Grade[len];
            for (var i = 0; i < grades.Length; i++)
            {
                (grades[i] = new Grade()).Read(os);
            }
        }
    }

    // 学校
    public class School : Util.ISerializable
    {
        [Util.PrimaryKey]
        public int school;
        public string name;

        [Util.ExcelX2]
        public List<Area> areas = new List<Area>();

        public void Write(Util.IStream os)
        {
            os.WriteInt32(school);
            os.WriteString(name);
            os.WriteInt32(areas.Count);
            for (var i = 0; i < areas.Count; i++)
            {
                areas[i].Write(os);
            }
        }

        /// <summary>
        /// Appends to the areas list created with the object, so reading twice into one School
        /// doubles its areas.
        /// </summary>
        public void Read(Util.IStream os)
        {
            school = os.ReadInt32();
            name = os.ReadString();
            var len = os.ReadInt32();
            for (var i = 0; i < len; i++)
            {
                var area = new Area();
                area.Read(os);
                areas.Add(area);
            }
        }
    }

    public static void SaveRemote(List<School> remoteInfos, System.IO.Stream o)
    {
        var os = new Util.CodeStream(o);
        os.WriteInt32(remoteInfos.Count);
        for (var i = 0; i < remoteInfos.Count; i++)
        {
            remoteInfos[i].Write(os);
        }
        os.Close();
    }

    /// <summary>
    /// Appends schools to remoteInfos without clearing it; the count that SaveRemote wrote first
    /// bounds the loop.
    /// </summary>
    public static void LoadRemote(List<School> remoteInfos,System.IO.Stream o)
    {
        var os = new Util.CodeStream(o);
        var len = os.ReadInt32();
        for (var i = 0; i < len; i++)
        {
            var school = new School();
            school.Read(os);
            remoteInfos.Add(school);
        }
        os.Close();
    }

    public void SaveLocalMeta()
    {
        if (!System.IO.Directory.Exists(localPath))
        {
            System.IO.Directory.CreateDirectory(localPath);
        }
        var fullPath = System.IO.Path.Combine(localPath, localInfos.meteInfoFile);
        // The old file is removed first because FileMode.CreateNew throws if the file exists; if
        // localInfos.Write then throws, no meta file is left.
        System.IO.File.Delete(fullPath);
        using (var ms = new System.IO.MemoryStream())
        {
            // Only the first Position bytes are copied, because GetBuffer can return a backing
            // array larger than the data.
            localInfos.Write(ms);
            var fs = System.IO.File.Open(fullPath, System.IO.FileMode.CreateNew);
            fs.Write(ms.GetBuffer(), 0, (int)ms.Position);
            fs.Close();
        }
    }

    public void LoadLocalMeta()
    {
        var fullPath = System.IO.Path.Combine(localPath, localInfos.meteInfoFile);
        // A missing file leaves localInfos unchanged.
        if (System.IO.File.Exists(fullPath))
        {
            localInfos.Read(new System.IO.MemoryStream(System.IO.File.ReadAllBytes(fullPath)));
        }
    }

    /// <summary>
    /// Entries are keyed by file name: an existing entry is updated in place, otherwise one is
    /// added, so repeated calls keep one entry per name. Changes stay in memory until SaveLocalMeta
    /// runs.
    /// </summary>
    public void UpdateLocalMeta(string localFile, string md5, int size)
    {
        var meta = localInfos.hashs.Find(it => it.name == localFile);
        if (meta != null)
        {
            meta.md5 = md5;
            meta.size = size;
            return;
        }
        localInfos.hashs.Add(new AssetMetaInfo{name = localFile, md5 = md5, size = size});
    }

    /// <summary>
    /// Checks only the file that FileName names, so grade does not affect the answer.
    /// </summary>
    public bool LocalExist(LSAG lgap)
    {
        var fullPath = System.IO.Path.Combine(localPath, lgap.FileName());
        return System.IO.File.Exists(fullPath);
    }

    /// <summary>
    /// lang is not used. Each part fills one byte, so an area or grade above 255 carries into the
    /// byte above it (grade 256 adds 1 to area), and the int-to-LSAG conversion then drops anything
    /// past bit 23.
    /// </summary>
    public static LSAG Make(int lang, int school, int area, int grade)
    {
        return (school << 16) + (area << 8) + grade;
    }
}

public class Tts
{
    /// <summary>
    /// PrimaryKey marks id as the RecordDict key when ConfigTable loads these records.
    /// </summary>
    [Util.PrimaryKey]
    public int id;
    public string name;
    public string gender;
    public string country;
    public string mode;
    public float scale;
}
