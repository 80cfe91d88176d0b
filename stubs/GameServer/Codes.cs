// Stands in for the game's server: the numbers it answers with.
// Error codes are the ones the client compares (src/API/ErrorCode.cs, Connector.LaunchError, the scenes);
// where the client only names API.Error.ERROR_CODE, the number is picked here and says so.
namespace GameServer
{
	/// <summary>result_info.err_code of a refused request.</summary>
	public static class ErrorCode
	{
		/// <summary>ERR_COMMON_INVALID_ACCESS_INFO: wrong user id or session key in access_info.</summary>
		public const int InvalidAccessInfo = 1001;
		/// <summary>ERR_COMMON_INTERNAL_ERROR: a request the server cannot read.</summary>
		public const int InternalError = 1008;
		/// <summary>ERR_DB_NF_USER_MASTER = ERROR_CODE.CON_USER_DATA_NOT_FOUND: login of a user the server does not know.</summary>
		public const int UserDataNotFound = 3001;
		/// <summary>ERR_USER_NOT_ENOUGH_SSTONE: too few spirit stones (the facility scene opens the shop).</summary>
		public const int NotEnoughSstone = 6002;
		/// <summary>ERR_UNIT_NOT_ENOUGH_MONEY: too little gold (also answered by the base and the smithy).</summary>
		public const int NotEnoughMoney = 7013;
		/// <summary>ERR_FACILITY_INVALID_FACILITY_STATUS: the facility is not in a state for this (its building already ended, …).</summary>
		public const int FacilityInvalidStatus = 19003;
		/// <summary>ERR_FACILITY_ALREADY_BUILDING: another facility is being built.</summary>
		public const int FacilityAlreadyBuilding = 19009;
		/// <summary>ERR_HUNT_INVALID_FRIEND_UNIT_ID: a friend or mercenary the server does not offer.</summary>
		public const int HuntInvalidFriendUnitId = 5014;
		/// <summary>ERR_HUNT_STAGE_OUT_OF_DAYOFWEEK: a weekday stage on another day.</summary>
		public const int HuntStageOutOfDayOfWeek = 5015;
		/// <summary>ERR_OTHERS_USER_NOT_FOUND: others/userdetail of an unknown user.</summary>
		public const int OthersUserNotFound = 13001;
		/// <summary>Picked here: recovery, end or withdraw of a hunt when none is being played.</summary>
		public const int HuntNotPlaying = 5002;
		/// <summary>ERR_HUNT_NOT_ENOUGH_STAMINA: a hunt costing more stamina than the player has.</summary>
		public const int StaminaShortage = 5004;
		/// <summary>ERR_HUNT_STAGE_OUT_OF_DATETIME: an area that cannot be played.</summary>
		public const int HuntAreaNotPlayable = 5012;
		/// <summary>ERR_ENDLESS_HUNT_ALL_USE_DECK: every deck of the endless dungeon has fallen.</summary>
		public const int EndlessNoDeckLeft = 5020;
		/// <summary>ERR_FRIEND_REQUEST_ALREDY_EXIST.</summary>
		public const int FriendRequestAlready = 12001;
		/// <summary>ERR_FRIEND_ALREDY_FRIEND.</summary>
		public const int FriendAlready = 12004;
		/// <summary>ERR_FRIEND_INVALID_TARGET_ID: friend/eliminate of a player who is not a friend.</summary>
		public const int FriendInvalidTarget = 12002;
		/// <summary>ERR_FRIEND_NO_REQUEST: friend/request/cancel of a request never sent.</summary>
		public const int FriendNoRequest = 12003;
		/// <summary>ERR_FRIEND_REQUEST_NOT_FOUND: friend/notification/respond to a request the player does not have.</summary>
		public const int FriendRequestNotFound = 12005;
		/// <summary>ERR_GUILD_ALREADY_MEMBER: create, join or invite of a player already in a guild.</summary>
		public const int GuildAlreadyMember = 14001;
		/// <summary>ERR_GUILD_NOT_MEMBER: a guild action of a player (or on a member) not in the guild.</summary>
		public const int GuildNotMember = 14005;
		/// <summary>ERR_GUILD_ALREADY_BREAKUP: a guild that is broken up (or never was).</summary>
		public const int GuildAlreadyBreakup = 14007;
		/// <summary>ERR_GUILD_ALREADY_REQUEST: a join request (or change of master) already waiting.</summary>
		public const int GuildAlreadyRequest = 14008;
		/// <summary>ERR_GUILD_BECAUSE_MASTER: the master cannot be removed nor withdraw.</summary>
		public const int GuildBecauseMaster = 14012;
		/// <summary>ERR_GUILD_ALREADY_INVITE: the player is already invited.</summary>
		public const int GuildAlreadyInvite = 14014;
		/// <summary>ERR_GUILD_MASTER_ALREADY_CHANGED: a change of master answered after the guild's master changed.</summary>
		public const int GuildMasterAlreadyChanged = 14016;
		/// <summary>ERR_USER_NOT_ENOUGH_SSTONE: too few spirit stones (gold bought, equipment kept back).</summary>
		public const int UserNotEnoughSstone = 6002;
		/// <summary>ERR_UNIT_NOT_ENOUGH_MONEY: too little gold for a blend, strengthening or evolution.</summary>
		public const int UnitNotEnoughMoney = 7013;
		/// <summary>ERR_SERVCE_INVALID_PARAMETER: unknown hand-over code or wrong hand-over password, bad user/basic/set.</summary>
		public const int ServiceInvalidParameter = 18011;
		/// <summary>ERR_SIGNUPLOGIN_INVALID_REQUEST: wrong password or hash at sign-up or login.</summary>
		public const int SignupLoginInvalidRequest = 20001;
		/// <summary>ERR_SIGNUPLOGIN_DONE_TAKEOVER = ERROR_CODE.TAKEOVER_LOGIN_ALREADY_FINISHED.</summary>
		public const int TakeoverLoginAlreadyFinished = 20002;
		/// <summary>Picked here (war codes are 22xxx): ERROR_CODE.NO_WAR_IS_PLAYING, war withdraw when no war battle is on.</summary>
		public const int NoWarIsPlaying = 22001;
		/// <summary>The code CmpTerritoryInfoRankingView reads as "not in the ranking" (22005): the player's own rank asked for without a record.</summary>
		public const int WarNotRanked = 22005;
		/// <summary>ERR_WAR_NO_PHASE: no phase of the war is being held (a battle started or ended outside one).</summary>
		public const int WarNoPhase = 22010;
		/// <summary>ERR_WAR_NOT_CLUB: the player has no place (group, fields) in the war yet.</summary>
		public const int WarNotClub = 22011;
		/// <summary>ERR_WAR_COST_SHORTAGE_FOOD: too little food (or gold) for the battle.</summary>
		public const int WarCostShortage = 22017;
	}

	/// <summary>user_status.play_status (the client's PlayStatus; its numbers are picked here).</summary>
	public static class PlayStatus
	{
		public const int None = 0;
		public const int NowHunting = 1;
		public const int NowWar = 2;
		public const int EndlessDungeon = 3;
		/// <summary>Set by service/takeover/exec; the next login makes the client call service/takeover/complete.</summary>
		public const int TakeoverComplete = 4;
	}

	/// <summary>result_info.code: 1 is success; 0 reads as a lost connection in Connector.LaunchError, so a refused request answers 2.</summary>
	public static class ResultCode
	{
		public const int Success = 1;
		public const int Refused = 2;
	}
}
