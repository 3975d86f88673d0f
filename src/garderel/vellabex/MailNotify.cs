/*
 * Sends a NotifyAction together with a list of nested Mail records. Write puts the count under tag
 * 2 and lets each Mail write its own tagged fields, including that Mail's own closing tag 0. Read
 * therefore hands the stream to Mail.Read once per entry, which consumes up to that inner tag 0
 * before the outer loop reads its next tag. If a Mail read and wrote different amounts, every
 * later tag would be misread.
 */
using System;
namespace garderel.vellabex
{
public class MailNotify : Util.ISerializable
{
private NotifyAction _act;
public NotifyAction act    {
   get{ return _act; }
   set{ _act=value; }
}
/// <summary>
/// mails has no setter, and Read appends to it without clearing.
/// </summary>
private global::System.Collections.Generic.List<MailNotify.Mail> _mails = new global::System.Collections.Generic.List<MailNotify.Mail>();
public global::System.Collections.Generic.List<MailNotify.Mail> mails {
   get { return _mails; }
}
public void Write(Util.IStream os){
  os.WriteInt32(1);
  os.WriteInt32((int)act);
  os.WriteInt32(2);
  os.WriteInt32(mails.Count);
  for(int i=0; i<mails.Count; i++)
  {
    mails[i].Write(os);
  }
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  int k;
  while((k = os.ReadInt32()) > 0)
  {
  switch(k) {
  case 1:
    act = (NotifyAction)os.ReadInt32();
    break;
  case 2:
    {
      int cnt = os.ReadInt32();
      for(int i=0; i<cnt; i++)
      {
        MailNotify.Mail v = new MailNotify.Mail();
        v.Read(os);
        mails.Add(v);
      }
    }
    break;
  }
  }
}
/// <summary>
/// Holds one mail: its id, mId, a read flag, a 64-bit creation time and its attached drops, under
/// tags 1 to 4 and 6.
/// </summary>
public class Mail : Util.ISerializable
{
private long _id;
public long id    {
   get{ return _id; }
   set{ _id=value; }
}
private int _mId;
public int mId    {
   get{ return _mId; }
   set{ _mId=value; }
}
private bool _hasRead;
public bool hasRead    {
   get{ return _hasRead; }
   set{ _hasRead=value; }
}
private long _createAt;
public long createAt    {
   get{ return _createAt; }
   set{ _createAt=value; }
}
private global::System.Collections.Generic.List<ProtoDrop> _dps = new global::System.Collections.Generic.List<ProtoDrop>();
public global::System.Collections.Generic.List<ProtoDrop> dps {
   get { return _dps; }
}
public void Write(Util.IStream os){
  os.WriteInt32(1);
  os.WriteInt64(id);
  os.WriteInt32(2);
  os.WriteInt32(mId);
  os.WriteInt32(3);
  os.WriteBoolean(hasRead);
  os.WriteInt32(4);
  os.WriteInt64(createAt);
  // No tag 5 is written; the drop list goes under tag 6, which is the number Read matches.
  os.WriteInt32(6);
  os.WriteInt32(dps.Count);
  for(int i=0; i<dps.Count; i++)
  {
    dps[i].Write(os);
  }
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  int k;
  while((k = os.ReadInt32()) > 0)
  {
  switch(k) {
  case 1:
    id = os.ReadInt64();
    break;
  case 2:
    mId = os.ReadInt32();
    break;
  case 3:
    hasRead = os.ReadBoolean();
    break;
  case 4:
    createAt = os.ReadInt64();
    break;
  // Tag 6 holds a count, then that many ProtoDrop records; dps keeps any drops already present.
  case 6:
    {
      int cnt = os.ReadInt32();
      for(int i=0; i<cnt; i++)
      {
        ProtoDrop v = new ProtoDrop();
        v.Read(os);
        dps.Add(v);
      }
    }
    break;
  }
  }
}
}
}
}
