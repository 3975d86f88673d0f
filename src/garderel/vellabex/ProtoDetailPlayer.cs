/*
 * Writes a player's match entry to an Util.IStream as tagged fields closed by a 0 tag: the nested
 * ProtoPlayer with its own 0, teamId as an Int64, and soldiers as a count followed by each soldier
 * inline.
 */
using System;
namespace garderel.vellabex
{
/// <summary>
/// A player with team and soldiers, as a match loads it; player is written only when set.
/// </summary>
public class ProtoDetailPlayer : Util.ISerializable
{
private ProtoPlayer _player;
public ProtoPlayer player    {
   get{ return _player; }
   set{ _player=value; }
}
private long _teamId;
public long teamId    {
   get{ return _teamId; }
   set{ _teamId=value; }
}
private global::System.Collections.Generic.List<ProtoSoldier> _soldiers = new global::System.Collections.Generic.List<ProtoSoldier>();
public global::System.Collections.Generic.List<ProtoSoldier> soldiers {
   get { return _soldiers; }
}
public void Write(Util.IStream os){
  // With no player, tag 1 is left out, so Read keeps player null on a new object.
  if(player != null)
  {
    os.WriteInt32(1);
    player.Write(os);
  }
  os.WriteInt32(2);
  os.WriteInt64(teamId);
  os.WriteInt32(3);
  os.WriteInt32(soldiers.Count);
  for(int i=0; i<soldiers.Count; i++)
  {
    soldiers[i].Write(os);
  }
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  int k;
  while((k = os.ReadInt32()) > 0)
  {
  switch(k) {
  case 1:
    player = new ProtoPlayer();
    player.Read(os);
    break;
  case 2:
    teamId = os.ReadInt64();
    break;
  // Soldiers are added to the existing list, not put in place of it.
  case 3:
    {
      int cnt = os.ReadInt32();
      for(int i=0; i<cnt; i++)
      {
        ProtoSoldier v = new ProtoSoldier();
        v.Read(os);
        soldiers.Add(v);
      }
    }
    break;
  }
  }
}
}
}
