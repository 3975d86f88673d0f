using System;
namespace garderel.vellabex
{
/// <summary>
/// One drop: an item id and its count, or the seed a random drop is made from.
/// </summary>
public class ProtoDrop : Util.ISerializable
{
private int _id;
public int id    {
   get{ return _id; }
   set{ _id=value; }
}
private int _countOrRandSeed;
public int countOrRandSeed    {
   get{ return _countOrRandSeed; }
   set{ _countOrRandSeed=value; }
}
public void Write(Util.IStream os){
  os.WriteInt32(1);
  os.WriteInt32(id);
  os.WriteInt32(2);
  os.WriteInt32(countOrRandSeed);
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  int k;
  while((k = os.ReadInt32()) > 0)
  {
  switch(k) {
  case 1:
    id = os.ReadInt32();
    break;
  case 2:
    countOrRandSeed = os.ReadInt32();
    break;
  }
  }
}
}
}
