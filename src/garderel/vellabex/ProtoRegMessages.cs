/*
 * Write puts out a lone Int32 0, and Read takes Int32 values until one is 0 or negative. So a body
 * that Write made is read back by taking exactly one Int32, which leaves the stream just past it.
 */
using System;
namespace garderel.vellabex
{
// Messages that ProtoReg registers and no code here reads or fills: each carries no field, only the 0 tag
// that ends a body.
public class AchieveFinishRequest : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  // The loop body is empty, so each positive Int32 it meets is taken and dropped without setting
  // anything.
  while(os.ReadInt32() > 0)
  {
  }
}
}
public class AchieveFinishResponse : Util.ISerializable
{
/// <summary>
/// Write reads no state, so any instance, new or used, puts out the same single 0.
/// </summary>
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
public class AchieveNotify : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
/// <summary>
/// A negative Int32 also ends the loop and is taken from the stream just as a 0 is.
/// </summary>
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
public class ChatAudioRecvRequest : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
public class ChatAudioRecvResponse : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
public class ChatPrivateMsgRequest : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
public class ChatPrivateMsgResponse : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
public class ChatPrivateNotify : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
public class ChatSendRequest : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
public class ChatSendResponse : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
public class ChatWorldNotify : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
/// <summary>
/// Request and response stay separate classes though their bodies match, so each keeps its own type
/// where ProtoReg registers it.
/// </summary>
public class CheatRequest : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
public class CheatResponse : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
public class D2BPvpReport : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
public class G2DPvpJoinReport : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
public class G2DPvpQuitReport : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
public class G2GFriendApply : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
public class G2GFriendTalk : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
public class G2GTeamInvite : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
public class G2UOnlineReport : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
public class G2URankReport : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
/// <summary>
/// Reading back what Write made takes one Int32 and leaves the stream just past that 0.
/// </summary>
public class GDnsPvpCodeNotify : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
public class GDnsPvpNotify : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
public class GDnsPvpResultNotify : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
public class GDnsReplyRaceResultNotify : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
public class GReplyRaceOpNotify : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
public class GReplyRaceOpReport : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
public class GReplyRaceRoundBeginNotify : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
public class GReplyRaceRoundOverNotify : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
public class GReplyRaceStopNotify : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
public class GReplyRaceSyncNotify : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
/// <summary>
/// Read has no fields to fill, so a body that Write made reads back into an object no different
/// from a new one.
/// </summary>
public class GetPlayerInfoRequest : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
public class GetPlayerInfoResponse : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
public class RankFriendResponse : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
public class ShopBuyRequest : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
public class ShopBuyResponse : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
public class ShopNotify : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
public class SignAwardGetRequest : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
public class SignAwardGetResponse : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
public class SignRequest : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
public class SignResponse : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
public class SrvRegNotify : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
/// <summary>
/// As with every type here, the only tag on the wire is the closing 0, and no value follows any
/// tag.
/// </summary>
public class SrvRegReport : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
public class SrvUploadReport : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
public class U2GOnlineNotify : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
/// <summary>
/// The last of these types, and like the others it has no members but Write and Read.
/// </summary>
public class U2GRankNotify : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
}
