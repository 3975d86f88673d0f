/*
 * Declares six enums whose members all have explicit integer values, some starting at 0 and others
 * at 1; reordering the members leaves those values unchanged.
 */
namespace garderel.vellabex
{
	public enum ProtoFriendType
	{
		Normal = 0,
		Applier = 1,
	}
	public enum NotifyAction
	{
		Sy = 1,
		Up = 2,
	}
	public enum ProtoStudyType
	{
		Syntax = 1,
		Wrong = 2,
		Review = 3,
	}
	public enum RankType
	{
		Pvp = 1,
		Study = 2,
		Support = 3,
	}
	public enum TeamOpType
	{
		Create = 0,
		Join = 1,
		QuitPvp = 2,
		KickMember = 3,
		GiveLeader = 4,
		PrepareConfirm = 5,
		PrepareCancel = 6,
	}
	public enum ProtoStatus
	{
		Unknown = 0,
		Doing = 1,
		Award = 2,
		Done = 3,
	}
}
