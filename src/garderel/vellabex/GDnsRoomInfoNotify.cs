/*
 * Sends a match room's state over an Util.IStream as tagged fields ended by a 0 tag, each list as
 * its tag, a count and then each entry. Write and Read use the same tags, 1 to 6. TeamPlayer
 * entries nest inline, each closed by its own 0 tag. Read fills the two lists this object already
 * holds, since neither has a setter.
 */
using System;
namespace garderel.vellabex
{
/// <summary>
/// A match room while players team up and are matched: who is in it and who has confirmed.
/// </summary>
public class GDnsRoomInfoNotify : Util.ISerializable
{
/// <summary>
/// Read casts the int it gets, so values other than these two pass through as they are.
/// </summary>
public enum State
{
  stTeaming = 1,
  stMatching = 2,
}
private NotifyAction _act;
public NotifyAction act    {
   get{ return _act; }
   set{ _act=value; }
}
private GDnsRoomInfoNotify.State _state;
public GDnsRoomInfoNotify.State state    {
   get{ return _state; }
   set{ _state=value; }
}
private int _gmapdefId;
public int gmapdefId    {
   get{ return _gmapdefId; }
   set{ _gmapdefId=value; }
}
private int _usedTimeSec;
public int usedTimeSec    {
   get{ return _usedTimeSec; }
   set{ _usedTimeSec=value; }
}
private global::System.Collections.Generic.List<GDnsRoomInfoNotify.TeamPlayer> _tplayers = new global::System.Collections.Generic.List<GDnsRoomInfoNotify.TeamPlayer>();
public global::System.Collections.Generic.List<GDnsRoomInfoNotify.TeamPlayer> tplayers {
   get { return _tplayers; }
}
/// <summary>
/// Entries are written with WriteInt64 after an Int32 count, and an empty list still writes tag 6
/// and count 0.
/// </summary>
private global::System.Collections.Generic.List<long> _prepares = new global::System.Collections.Generic.List<long>();
public global::System.Collections.Generic.List<long> prepares {
   get { return _prepares; }
}
public void Write(Util.IStream os){
  os.WriteInt32(1);
  os.WriteInt32((int)act);
  os.WriteInt32(2);
  os.WriteInt32((int)state);
  os.WriteInt32(3);
  os.WriteInt32(gmapdefId);
  os.WriteInt32(4);
  os.WriteInt32(usedTimeSec);
  os.WriteInt32(5);
  os.WriteInt32(tplayers.Count);
  for(int i=0; i<tplayers.Count; i++)
  {
    tplayers[i].Write(os);
  }
  os.WriteInt32(6);
  os.WriteInt32(prepares.Count);
  for(int i=0; i<prepares.Count; i++)
  {
    os.WriteInt64(prepares[i]);
  }
  os.WriteInt32(0);
}
/// <summary>
/// Entries under tags 5 and 6 are appended to what the lists already hold, so reading into a used
/// instance keeps its old entries.
/// </summary>
public void Read(Util.IStream os){
  int k;
  while((k = os.ReadInt32()) > 0)
  {
  switch(k) {
  case 1:
    act = (NotifyAction)os.ReadInt32();
    break;
  case 2:
    state = (GDnsRoomInfoNotify.State)os.ReadInt32();
    break;
  case 3:
    gmapdefId = os.ReadInt32();
    break;
  case 4:
    usedTimeSec = os.ReadInt32();
    break;
  case 5:
    {
      int cnt = os.ReadInt32();
      for(int i=0; i<cnt; i++)
      {
        GDnsRoomInfoNotify.TeamPlayer v = new GDnsRoomInfoNotify.TeamPlayer();
        v.Read(os);
        tplayers.Add(v);
      }
    }
    break;
  case 6:
    {
      int cnt = os.ReadInt32();
      for(int i=0; i<cnt; i++)
      {
        prepares.Add(os.ReadInt64());
      }
    }
    break;
  }
  }
}
public class TeamPlayer : Util.ISerializable
{
private long _leader;
public long leader    {
   get{ return _leader; }
   set{ _leader=value; }
}
private ProtoPlayer _player;
public ProtoPlayer player    {
   get{ return _player; }
   set{ _player=value; }
}
public void Write(Util.IStream os){
  os.WriteInt32(1);
  os.WriteInt64(leader);
  // Without a player, only tag 1, the leader and the closing 0 go out, and Read then leaves player
  // null on a new entry.
  if(player != null)
  {
    os.WriteInt32(2);
    player.Write(os);
  }
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  int k;
  while((k = os.ReadInt32()) > 0)
  {
  switch(k) {
  case 1:
    leader = os.ReadInt64();
    break;
  case 2:
    player = new ProtoPlayer();
    player.Read(os);
    break;
  }
  }
}
}
}
}
