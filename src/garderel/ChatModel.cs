/*
 * Models chat messages: an abstract base holds the talker's id, name, icon, avatar and chat
 * framework, and each subclass states its message type and adds a payload. Audio keeps raw bytes
 * that can be replaced later and copied out to native memory in chunks. Text has a helper that
 * trims strings. Emotion carries one integer.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace garderel
{
#region chat data collocater

public abstract class IChatData
{
    public long talkerId { get; private set; }
    public string talkerName { get; private set; }
    public string icon { get; private set; }
    public int avatar { get; private set; }
    public int chatFramework { get; private set; }

    /// <summary>
    /// Each subclass returns a fixed value, so callers can switch on it instead of testing the
    /// runtime type.
    /// </summary>
    public abstract ChatMessageType type { get; }

    public IChatData(long talkerId, string talkerName, string icon, int avatar, int chatFramework)
    {
        this.talkerId = talkerId;
        this.talkerName = talkerName;
        this.icon = icon;
        this.avatar = avatar;
        this.chatFramework = chatFramework;
    }
    
    public const int CacheSize = 100;
}

public class AudioChatData : IChatData, IAMRVisit
{
    public ChatChannelType channel { get; private set; }
    public int audioId { get; private set; }
    public int time { get; private set; }
    /// <summary>
    /// False for a null or zero-length payload; Recv can later make it true by supplying bytes.
    /// </summary>
    public bool valid { get { return m_data != null && m_data.Length > 0; } }
    public override ChatMessageType type { get { return ChatMessageType.Audio; } }
    public byte[] data { get { return m_data; } }
    private byte[] m_data;

    public AudioChatData(long talkerId, string talkerName, string icon, int avatar, int chatFramework, ChatChannelType channel, int audioId, int time, byte[] data)
    :base(talkerId, talkerName, icon, avatar, chatFramework)
    {
        this.channel = channel;
        this.audioId = audioId;
        this.time = time;
        this.m_data = data;
    }

    /// <summary>
    /// Replaces the whole payload; channel, id and time set at construction stay unchanged.
    /// </summary>
    public void Recv(byte[] data)
    {
        m_data = data;
    }

    /// <summary>
    /// Copies at most maxLength bytes from srcIndex into dst and returns the count, so callers read
    /// in pieces by advancing srcIndex by the result. Example: 10 bytes, srcIndex 6, maxLength 8:
    /// only 4 remain, so 4 are copied and returned.
    /// </summary>
    public int GetData(IntPtr dst, int srcIndex, int maxLength)
    {
        int oldLength = m_data.Length - srcIndex;
        if(oldLength <= maxLength)
        {
            maxLength = oldLength;
        }
        Marshal.Copy(m_data, srcIndex, dst, maxLength);
        dst = AMRCodec.MemoryOffset(dst, maxLength);

        return maxLength;
    }
}

public class TextChatData : IChatData
{
    public string msg { get; private set; }
    public override ChatMessageType type { get { return ChatMessageType.Text; } }

    public TextChatData(long talkerId, string talkerName, string icon, string text, int avatar, int chatFramework)
    :base(talkerId, talkerName, icon, avatar, chatFramework)
    {
        msg = text;
    }

    private static StringBuilder sb = new StringBuilder(32);
    /// <summary>
    /// Drops carriage returns and line feeds and keeps at most 30 remaining characters, so "ab\ncd"
    /// becomes "abcd". The builder is static and shared, so calls must not overlap.
    /// </summary>
    public static string Limit(string text)
    {
        sb.Length = 0;
        int len = 0;
        for(int i = 0; i < text.Length; i++)
        {
            if(text[i] != '\r' && text[i] != '\n')
            {
                sb.Append(text[i]);
                ++len;
                if(len >= 30)
                {
                    break;
                }
            }
        }

        // Equal lengths mean nothing was removed or cut, so the original string is returned.
        if(sb.Length != text.Length)
        {
            return sb.ToString();
        }

        return text;
    }
}

public class EmotionChatData : IChatData
{
    public int emotion { get; private set; }
    public override ChatMessageType type { get { return ChatMessageType.Emotion; } }

    public EmotionChatData(long talkerId, string talkerName, string icon, int emotion, int avatar, int chatFramework)
    :base(talkerId, talkerName, icon, avatar, chatFramework)
    {
        this.emotion = emotion;
    }
}

#endregion
}
