/*
 * Serializes a soldier as tagged values: each field is an Int32 tag (1 mId, 2 talentId as Int64, 3
 * skinIdx) followed by its value, and tag 0 closes the record.
 */
using System;
namespace garderel.vellabex
{
/// <summary>
/// A soldier a player owns: obj id, packed talents and skin.
/// </summary>
public class ProtoSoldier : Util.ISerializable
{
private int _mId;
public int mId    {
   get{ return _mId; }
   set{ _mId=value; }
}
private long _talentId;
public long talentId    {
   get{ return _talentId; }
   set{ _talentId=value; }
}
private int _skinIdx;
public int skinIdx    {
   get{ return _skinIdx; }
   set{ _skinIdx=value; }
}
public void Write(Util.IStream os){
  os.WriteInt32(1);
  os.WriteInt32(mId);
  os.WriteInt32(2);
  os.WriteInt64(talentId);
  os.WriteInt32(3);
  os.WriteInt32(skinIdx);
  // Read stops at this end tag, or at any tag not above zero.
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  int k;
  while((k = os.ReadInt32()) > 0)
  {
  switch(k) {
  case 1:
    mId = os.ReadInt32();
    break;
  case 2:
    talentId = os.ReadInt64();
    break;
  case 3:
    skinIdx = os.ReadInt32();
    break;
  }
  }
}
}
}
