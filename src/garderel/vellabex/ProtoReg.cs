/*
 * Builds the message factory and fills its code-to-type table. Setup installs a new Net.Protos as
 * Net.NetHelper.factory, then calls Register for the game message codes and rpc.RegRpc.Register
 * for the rpc ask and result codes, and returns the static Net.Protos.manager. Both registration
 * methods write through that static manager, so they depend on it being set when they run. Each
 * method wraps all of its calls in one try block. A throwing registration is therefore logged, and
 * the codes after it in that method are left out, while Setup still goes on to the next step.
 */
using System;

namespace garderel.vellabex
{
	/// <summary>
	/// ProtoReg holds no state of its own; both methods are static and act only on the shared
	/// Net.Protos.manager.
	/// </summary>
	public class ProtoReg
	{
		/// <summary>
		/// Makes the registry the codec uses, pooling messages through ProtoCacher, and registers
		/// every message and rpc code in it.
		/// </summary>
		public static Net.Protos Setup()
		{
			// Comes before both registration calls, which write into Net.Protos.manager rather
			// than into this new instance directly.
			Net.NetHelper.factory = new Net.Protos(new Net.ProtoCacher());
			Register();
			// Rpc codes 8000 to 8015 are added after the message codes; none of them collides with
			// a code in Register, whose highest is 2408.
			rpc.RegRpc.Register();
			// The caller gets the static manager, not the local instance that was handed to
			// NetHelper.
			return Net.Protos.manager;
		}

		/// <summary>
		/// Maps each numeric message code to a type. Every code below is registered once. A request
		/// and its response mostly sit on consecutive codes with the request first, such as 201 and
		/// 202 or 2002 and 2003. The list is not in code order, so a new entry has to be checked
		/// against the whole list and against RegRpc's 8000 to 8015, not only against its
		/// neighbours.
		/// </summary>
		public static void Register()
		{
			try
			{
				// Net-namespace types take the lowest codes, 1 through 6, and are registered out
				// of numeric order.
				Net.Protos.manager.Register(1, typeof(Net.HttpProto));
				Net.Protos.manager.Register(4, typeof(Net.Rpc));
				Net.Protos.manager.Register(3, typeof(Net.RouteProto));
				Net.Protos.manager.Register(6, typeof(Net.LockStep));
				Net.Protos.manager.Register(5, typeof(Net.LockStepReconnect));
				// Codes 21 to 59 hold report and notify types with no request/response pairing;
				// 28, 34 to 51 and 54 are unused.
				Net.Protos.manager.Register(21, typeof(SrvRegReport));
				Net.Protos.manager.Register(22, typeof(SrvRegNotify));
				Net.Protos.manager.Register(23, typeof(SrvUploadReport));
				Net.Protos.manager.Register(24, typeof(G2DPvpJoinReport));
				Net.Protos.manager.Register(25, typeof(G2DPvpQuitReport));
				Net.Protos.manager.Register(26, typeof(D2BPvpReport));
				Net.Protos.manager.Register(27, typeof(B2DPvpNotify));
				Net.Protos.manager.Register(29, typeof(GDnsPvpCodeNotify));
				Net.Protos.manager.Register(30, typeof(GDnsRoomInfoNotify));
				Net.Protos.manager.Register(31, typeof(GDnsPvpNotify));
				Net.Protos.manager.Register(32, typeof(GDnsPvpResultNotify));
				Net.Protos.manager.Register(33, typeof(GDnsReplyRaceResultNotify));
				Net.Protos.manager.Register(52, typeof(G2URankReport));
				Net.Protos.manager.Register(53, typeof(U2GRankNotify));
				Net.Protos.manager.Register(55, typeof(G2UOnlineReport));
				Net.Protos.manager.Register(56, typeof(U2GOnlineNotify));
				Net.Protos.manager.Register(57, typeof(G2GFriendApply));
				Net.Protos.manager.Register(58, typeof(G2GFriendTalk));
				Net.Protos.manager.Register(59, typeof(G2GTeamInvite));
				// Codes 1051 to 1054 sit here, between the 59 and 131 blocks, although they are
				// numerically far above both.
				Net.Protos.manager.Register(1051, typeof(LinkInfoNotify));
				Net.Protos.manager.Register(1052, typeof(TriggerRequest));
				Net.Protos.manager.Register(1053, typeof(TriggerResponse));
				Net.Protos.manager.Register(1054, typeof(RpcTimeoutNotify));
				// Codes 131 to 141 run without gaps, and each Request is followed directly by its
				// Response, for example 135 and 136.
				Net.Protos.manager.Register(131, typeof(GSrvPvpRequest));
				Net.Protos.manager.Register(132, typeof(GSrvPvpResponse));
				Net.Protos.manager.Register(133, typeof(GSrvPvpInfoNotify));
				Net.Protos.manager.Register(134, typeof(GSrvPvpRecordNotify));
				Net.Protos.manager.Register(135, typeof(GSrvPassportBuyRequest));
				Net.Protos.manager.Register(136, typeof(GSrvPassportBuyResponse));
				Net.Protos.manager.Register(137, typeof(GSrvPassportAwardRequest));
				Net.Protos.manager.Register(138, typeof(GSrvPassportAwardResponse));
				Net.Protos.manager.Register(139, typeof(GSrvPvpInviteRequest));
				Net.Protos.manager.Register(140, typeof(GSrvPvpInviteResponse));
				Net.Protos.manager.Register(141, typeof(GSrvPvpInviteNotify));
				// Codes 101 to 117 are contiguous but are listed after the 131 block.
				Net.Protos.manager.Register(101, typeof(GMapRaxPlaceReport));
				Net.Protos.manager.Register(102, typeof(GMapRaxDestroyReport));
				Net.Protos.manager.Register(103, typeof(GMapQuesReplyReport));
				Net.Protos.manager.Register(104, typeof(GMapSkillCastReport));
				Net.Protos.manager.Register(105, typeof(GMapCardFixReport));
				Net.Protos.manager.Register(106, typeof(GMapOpenEventReport));
				Net.Protos.manager.Register(107, typeof(GMapCloseEventReport));
				Net.Protos.manager.Register(108, typeof(GMapCardRefreshReport));
				Net.Protos.manager.Register(109, typeof(GMapHeroBuyReport));
				Net.Protos.manager.Register(110, typeof(GMapHeroSkillCastReport));
				Net.Protos.manager.Register(111, typeof(GMapPvpSurrenderReport));
				Net.Protos.manager.Register(112, typeof(GMapPvpConnectReport));
				Net.Protos.manager.Register(113, typeof(GMapPvpLoadNotify));
				Net.Protos.manager.Register(114, typeof(GMapGameStartNotify));
				Net.Protos.manager.Register(115, typeof(GMapLoadProgressReport));
				Net.Protos.manager.Register(116, typeof(GMapChatReport));
				Net.Protos.manager.Register(117, typeof(GMapChatNotify));
				// Code 154 is skipped between the round notifications and the report/notify pair
				// at 155 and 156.
				Net.Protos.manager.Register(150, typeof(GReplyRaceSyncNotify));
				Net.Protos.manager.Register(151, typeof(GReplyRaceStopNotify));
				Net.Protos.manager.Register(152, typeof(GReplyRaceRoundBeginNotify));
				Net.Protos.manager.Register(153, typeof(GReplyRaceRoundOverNotify));
				Net.Protos.manager.Register(155, typeof(GReplyRaceOpReport));
				Net.Protos.manager.Register(156, typeof(GReplyRaceOpNotify));
				// Codes 203, 204, 210, 211 and 219 are unused in this block; the request/response
				// pairs still sit on consecutive codes.
				Net.Protos.manager.Register(201, typeof(AccountLoginRequest));
				Net.Protos.manager.Register(202, typeof(AccountLoginResponse));
				Net.Protos.manager.Register(205, typeof(LoginRequest));
				Net.Protos.manager.Register(206, typeof(LoginResponse));
				Net.Protos.manager.Register(207, typeof(PlayerCreateRequest));
				Net.Protos.manager.Register(208, typeof(PlayerCreateResponse));
				Net.Protos.manager.Register(209, typeof(TimeNotify));
				Net.Protos.manager.Register(212, typeof(PlayerNotify));
				Net.Protos.manager.Register(213, typeof(ArchiveNotify));
				Net.Protos.manager.Register(214, typeof(ArchiveRequest));
				Net.Protos.manager.Register(215, typeof(ArchiveResponse));
				Net.Protos.manager.Register(216, typeof(GuideNotify));
				Net.Protos.manager.Register(217, typeof(GuideFinishRequest));
				Net.Protos.manager.Register(218, typeof(GuideFinishResponse));
				Net.Protos.manager.Register(220, typeof(VersionCheckRequest));
				Net.Protos.manager.Register(221, typeof(VersionCheckResponse));
				Net.Protos.manager.Register(222, typeof(PlayerGrowUpNotify));
				Net.Protos.manager.Register(223, typeof(PlayerGrowUpRequest));
				Net.Protos.manager.Register(224, typeof(PlayerGrowUpResponse));
				Net.Protos.manager.Register(301, typeof(KnowWordE2CRequest));
				Net.Protos.manager.Register(302, typeof(KnowWordE2CResponse));
				Net.Protos.manager.Register(303, typeof(KnowWordC2ERequest));
				Net.Protos.manager.Register(304, typeof(KnowWordC2EResponse));
				Net.Protos.manager.Register(305, typeof(KnowWordE2CSimilarRequest));
				Net.Protos.manager.Register(306, typeof(KnowWordE2CSimilarResponse));
				Net.Protos.manager.Register(307, typeof(KnowNotify));
				Net.Protos.manager.Register(308, typeof(KnowSwitchRequest));
				Net.Protos.manager.Register(309, typeof(KnowSwitchResponse));
				Net.Protos.manager.Register(310, typeof(KnowClassFinishRequest));
				Net.Protos.manager.Register(311, typeof(KnowClassFinishResponse));
				Net.Protos.manager.Register(312, typeof(KnowBookAwardRequest));
				Net.Protos.manager.Register(313, typeof(KnowBookAwardResponse));
				Net.Protos.manager.Register(314, typeof(KnowStudyNotify));
				Net.Protos.manager.Register(315, typeof(KnowStudyFinishRequest));
				Net.Protos.manager.Register(316, typeof(KnowStudyFinishResponse));
				// 320 and 321 follow a gap after 316; 317 to 319 are unused.
				Net.Protos.manager.Register(320, typeof(PveFinishRequest));
				Net.Protos.manager.Register(321, typeof(PveFinishResponse));
				Net.Protos.manager.Register(407, typeof(LuckyDrawRequest));
				Net.Protos.manager.Register(408, typeof(LuckyDrawRespone));
				Net.Protos.manager.Register(409, typeof(LuckyDrawNotify));
				Net.Protos.manager.Register(501, typeof(SoldierNotify));
				Net.Protos.manager.Register(502, typeof(SoldierForNotify));
				// 517 and 518 are registered ahead of 512, 513 and 516, so entries are not sorted
				// even within a block.
				Net.Protos.manager.Register(517, typeof(RaxStepRequest));
				Net.Protos.manager.Register(518, typeof(RaxStepResponse));
				Net.Protos.manager.Register(512, typeof(SkinUseRequest));
				Net.Protos.manager.Register(513, typeof(SkinUseResponse));
				Net.Protos.manager.Register(516, typeof(SkinOthNotify));
				Net.Protos.manager.Register(601, typeof(ItemNotify));
				Net.Protos.manager.Register(602, typeof(ItemRmvNotify));
				Net.Protos.manager.Register(603, typeof(ItemSellRequest));
				Net.Protos.manager.Register(604, typeof(ItemSellResponse));
				Net.Protos.manager.Register(605, typeof(ItemUseRequest));
				Net.Protos.manager.Register(606, typeof(ItemUseResponse));
				Net.Protos.manager.Register(607, typeof(ItemMergeRequest));
				Net.Protos.manager.Register(608, typeof(ItemMergeResponse));
				// Codes 807 and 810 to 812 are left out between the chat pairs and 813/814.
				Net.Protos.manager.Register(801, typeof(ChatSendRequest));
				Net.Protos.manager.Register(802, typeof(ChatSendResponse));
				Net.Protos.manager.Register(803, typeof(ChatWorldNotify));
				Net.Protos.manager.Register(804, typeof(ChatPrivateNotify));
				Net.Protos.manager.Register(805, typeof(ChatPrivateMsgRequest));
				Net.Protos.manager.Register(806, typeof(ChatPrivateMsgResponse));
				Net.Protos.manager.Register(808, typeof(ChatAudioRecvRequest));
				Net.Protos.manager.Register(809, typeof(ChatAudioRecvResponse));
				Net.Protos.manager.Register(813, typeof(CheatRequest));
				Net.Protos.manager.Register(814, typeof(CheatResponse));
				// Codes 853 and 854 are unused; the mail pairs resume at 855.
				Net.Protos.manager.Register(851, typeof(MailNotify));
				Net.Protos.manager.Register(852, typeof(MailRemoveNotify));
				Net.Protos.manager.Register(855, typeof(MailOpenRequest));
				Net.Protos.manager.Register(856, typeof(MailOpenResponse));
				Net.Protos.manager.Register(857, typeof(MailDeleteRequest));
				Net.Protos.manager.Register(858, typeof(MailDeleteResponse));
				Net.Protos.manager.Register(859, typeof(MailGetAttachmentRequest));
				Net.Protos.manager.Register(860, typeof(MailGetAttachmentResponse));
				Net.Protos.manager.Register(901, typeof(FriendNotify));
				Net.Protos.manager.Register(902, typeof(FriendOnlineNotify));
				Net.Protos.manager.Register(903, typeof(BlackNotify));
				Net.Protos.manager.Register(904, typeof(FriendRemoveNotify));
				Net.Protos.manager.Register(905, typeof(FriendAdviceRequest));
				Net.Protos.manager.Register(906, typeof(FriendAdviceResponse));
				Net.Protos.manager.Register(907, typeof(FriendOperateRequest));
				Net.Protos.manager.Register(908, typeof(FriendOperateResponse));
				// Codes jump from 908 to 2001 here, and the 1201 to 1255 entries come later, after
				// the 2137 block.
				Net.Protos.manager.Register(2001, typeof(ShopNotify));
				Net.Protos.manager.Register(2002, typeof(ShopBuyRequest));
				Net.Protos.manager.Register(2003, typeof(ShopBuyResponse));
				Net.Protos.manager.Register(2101, typeof(AchieveNotify));
				Net.Protos.manager.Register(2102, typeof(AchieveFinishRequest));
				Net.Protos.manager.Register(2103, typeof(AchieveFinishResponse));
				Net.Protos.manager.Register(2121, typeof(TaskNotify));
				Net.Protos.manager.Register(2122, typeof(TaskSubmitRequest));
				Net.Protos.manager.Register(2123, typeof(TaskSubmitResponse));
				Net.Protos.manager.Register(2131, typeof(ActivityNotify));
				Net.Protos.manager.Register(2132, typeof(ActivityFinishRequest));
				Net.Protos.manager.Register(2133, typeof(ActivityFinishResponse));
				Net.Protos.manager.Register(2136, typeof(ActivityPowerAwardRequest));
				Net.Protos.manager.Register(2137, typeof(ActivityPowerAwardResponse));
				Net.Protos.manager.Register(1201, typeof(RankGlobalRequest));
				Net.Protos.manager.Register(1202, typeof(RankGlobalResponse));
				Net.Protos.manager.Register(1203, typeof(RankFriendRequest));
				Net.Protos.manager.Register(1204, typeof(RankFriendResponse));
				Net.Protos.manager.Register(1205, typeof(GetPlayerInfoRequest));
				Net.Protos.manager.Register(1206, typeof(GetPlayerInfoResponse));
				Net.Protos.manager.Register(1251, typeof(SignRequest));
				Net.Protos.manager.Register(1252, typeof(SignResponse));
				Net.Protos.manager.Register(1253, typeof(SignAwardGetRequest));
				Net.Protos.manager.Register(1254, typeof(SignAwardGetResponse));
				Net.Protos.manager.Register(1255, typeof(SignNotify));
				// Codes 2402 and 2403 are not used; the entries start at 2401 and resume at 2404.
				Net.Protos.manager.Register(2401, typeof(HangUpNotify));
				Net.Protos.manager.Register(2404, typeof(HangUpFinishRequest));
				Net.Protos.manager.Register(2405, typeof(HangUpFinishResponse));
				Net.Protos.manager.Register(2406, typeof(HangUpEventNotify));
				Net.Protos.manager.Register(2407, typeof(HangUpEventFinishRequest));
				Net.Protos.manager.Register(2408, typeof(HangUpEventFinishResponse));
			}
			catch (Exception ex)
			{
				// The exception is logged with its message and not rethrown, so Setup returns
				// normally even when only part of the table was filled.
				Util.Logger.Instance.Error(ex.Message, ex);
			}
		}
	}
}
