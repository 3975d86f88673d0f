/*
 * Carries a 64-bit timestamp, an integer hour and minute, and a 64-bit srvBornTime under tags 1 to
 * 4, closed by tag 0.
 */
namespace garderel.vellabex
{
public class TimeNotify : Util.ISerializable
{
private long _timestamp;
public long timestamp    {
   get{ return _timestamp; }
   set{ _timestamp=value; }
}
private int _hour;
public int hour    {
   get{ return _hour; }
   set{ _hour=value; }
}
private int _minute;
public int minute    {
   get{ return _minute; }
   set{ _minute=value; }
}
private long _srvBornTime;
public long srvBornTime    {
   get{ return _srvBornTime; }
   set{ _srvBornTime=value; }
}
public void Write(Util.IStream os){
  os.WriteInt32(1);
  os.WriteInt64(timestamp);
  os.WriteInt32(2);
  os.WriteInt32(hour);
  os.WriteInt32(3);
  os.WriteInt32(minute);
  os.WriteInt32(4);
  os.WriteInt64(srvBornTime);
  os.WriteInt32(0);
}
/// <summary>
/// Read does not check the hour or minute ranges; it stores whatever integers tags 2 and 3 carry.
/// The loop ends at the first tag of zero or below.
/// </summary>
public void Read(Util.IStream os){
  int k;
  while((k = os.ReadInt32()) > 0)
  {
  switch(k) {
  case 1:
    timestamp = os.ReadInt64();
    break;
  case 2:
    hour = os.ReadInt32();
    break;
  case 3:
    minute = os.ReadInt32();
    break;
  case 4:
    srvBornTime = os.ReadInt64();
    break;
  }
  }
}
}
}
