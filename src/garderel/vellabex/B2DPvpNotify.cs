/*
 * Sends a room's end of match over an Util.IStream as tagged fields. Write puts each field as its
 * Int32 tag, then its value, and ends with a 0 tag. Read takes tags until one is not positive and
 * sets the field each tag names. Result nests inline with its own closing 0. For roomId 7, state
 * Done and no result, Write emits 1, 7, 2, 1, 0.
 */
using System;
namespace garderel.vellabex
{
/// <summary>
/// A finished match room reported by the battle server; result is written only when set.
/// </summary>
public class B2DPvpNotify : Util.ISerializable
{
/// <summary>
/// A fresh notify holds 0, which no member names, and Read casts whatever int arrives.
/// </summary>
public enum State
{
  Done = 1,
}
private int _roomId;
public int roomId    {
   get{ return _roomId; }
   set{ _roomId=value; }
}
private B2DPvpNotify.State _state;
public B2DPvpNotify.State state    {
   get{ return _state; }
   set{ _state=value; }
}
private B2DPvpNotify.Result _result;
public B2DPvpNotify.Result result    {
   get{ return _result; }
   set{ _result=value; }
}
public void Write(Util.IStream os){
  os.WriteInt32(1);
  os.WriteInt32(roomId);
  os.WriteInt32(2);
  os.WriteInt32((int)state);
  if(result != null)
  {
    os.WriteInt32(3);
    result.Write(os);
  }
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  int k;
  while((k = os.ReadInt32()) > 0)
  {
  switch(k) {
  case 1:
    roomId = os.ReadInt32();
    break;
  case 2:
    state = (B2DPvpNotify.State)os.ReadInt32();
    break;
  case 3:
    // A repeated tag 3 replaces the earlier Result with a new one.
    result = new B2DPvpNotify.Result();
    result.Read(os);
    break;
  }
  }
}
public class Result : Util.ISerializable
{
private int _combatId;
public int combatId    {
   get{ return _combatId; }
   set{ _combatId=value; }
}
private int _time;
public int time    {
   get{ return _time; }
   set{ _time=value; }
}
private int _result;
public int result    {
   get{ return _result; }
   set{ _result=value; }
}
public void Write(Util.IStream os){
  os.WriteInt32(1);
  os.WriteInt32(combatId);
  os.WriteInt32(2);
  os.WriteInt32(time);
  os.WriteInt32(3);
  os.WriteInt32(result);
  os.WriteInt32(0);
}
/// <summary>
/// A tag missing from the stream leaves that field as it was before the call.
/// </summary>
public void Read(Util.IStream os){
  int k;
  while((k = os.ReadInt32()) > 0)
  {
  switch(k) {
  case 1:
    combatId = os.ReadInt32();
    break;
  case 2:
    time = os.ReadInt32();
    break;
  case 3:
    result = os.ReadInt32();
    break;
  }
  }
}
}
}
}
