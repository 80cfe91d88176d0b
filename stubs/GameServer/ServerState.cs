// Stands in for the game's server: the world it serves (seed.json) and the one player it keeps.
// The JSON names are the client's own (snake_case), so the seed file reads like the server's replies.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace GameServer
{
	/// <summary>What seed.json holds: the world (never saved) and the player to start with.</summary>
	public sealed class Seed
	{
		/// <summary>system/revisions: master, notice, resource, client_min_ver_android.</summary>
		public JsonObject Revisions { get; set; }
		/// <summary>system/masters: the master tables as the title writes them into its local database.</summary>
		public JsonObject Masters { get; set; }
		/// <summary>system/notices: notice_list.</summary>
		public JsonArray Notices { get; set; }
		/// <summary>system/resources: resource_list (asset bundle lists).</summary>
		public JsonArray Resources { get; set; }
		/// <summary>gacha/list: the gashapons as API.GashaponData reads them, each with the pool it draws from ({unit_id, rate}).</summary>
		public JsonArray Gachas { get; set; }
		/// <summary>purchase/list: the products (spirit stones) as API.PurchaseData reads them.</summary>
		public JsonArray Products { get; set; }
		/// <summary>What signup/exec gives a new player (id and password are set then).</summary>
		public PlayerState NewPlayer { get; set; }
		/// <summary>The player the server knows from the start.</summary>
		public PlayerState Player { get; set; }
		/// <summary>The territory war the world holds (war/…); null when none.</summary>
		public WarWorld War { get; set; }
		/// <summary>mission/list: the missions (API.MissionInfo's fields, with their id) the players' mission statuses refer to.</summary>
		public JsonArray MissionInfos { get; set; }
		/// <summary>The login bonus of each day a player logs in ({item_type, item_id, item_count}), in turn, from the first again after the last.</summary>
		public JsonArray LoginBonuses { get; set; }
		/// <summary>What the hunting endpoints serve beyond the masters: per-area rewards and maps, enemies, area bonuses, scenarios.</summary>
		public JsonObject Hunt { get; set; }
		/// <summary>The other players (friends and mercenaries): user_id, name, mercenary_level, guild, last_access, their leader unit.</summary>
		/// <summary>Other players (user_id, name, mercenary_level, unit {unit_id, lv, fitment_id}): hunt helpers and friend-request targets.</summary>
		public JsonArray Others { get; set; }
		/// <summary>The guilds of the world at the start (guild/…); changed by the players, kept in ServerState.Guilds.</summary>
		public List<GuildState> Guilds { get; set; } = new List<GuildState>();
	}

	/// <summary>The one player: account, user_basic, user_status and belongings.</summary>
	public sealed class PlayerState
	{
		// account
		public int UserId { get; set; }
		public string Password { get; set; }
		public string SessionKey { get; set; }
		public string TakeoverCode { get; set; }
		public string TakeoverPassword { get; set; }
		/// <summary>The password of the device the data was handed over from (its login is refused with TakeoverLoginAlreadyFinished).</summary>
		public string HandedOverPassword { get; set; }

		// user_basic
		public string Name { get; set; }
		public string SearchKey { get; set; }
		public string CouponKey { get; set; }
		public string ContactKey { get; set; }
		public int ProgressStatus { get; set; }
		public int PushNoticeFlag { get; set; }
		public string ClientSetting { get; set; }
		public int FriendlyOwnunitId { get; set; }

		// user_status
		public int PlayStatus { get; set; }
		public int Stamina { get; set; }
		public int StaminaMax { get; set; }
		/// <summary>Unix seconds the stamina's next point started coming back (when it was spent from full, then each point on); 0 while full.</summary>
		public long StaminaTime { get; set; }
		public int FriendPoint { get; set; }
		public int Food { get; set; }
		public int FoodMax { get; set; }
		public int Money { get; set; }
		public int MoneyMax { get; set; }
		public int SstoneFree { get; set; }
		public int SstonePaid { get; set; }
		public int OwnunitMax { get; set; }
		public int FacilityStuff { get; set; }
		public int MercenaryExp { get; set; }
		public int MercenaryLevel { get; set; }
		public int TutorialStatus { get; set; }
		public int TutorialFlag { get; set; }
		public int WarPhaseStatus { get; set; }

		[JsonIgnore]
		public int Sstone => SstoneFree + SstonePaid;

		// belongings
		public List<OwnUnit> Units { get; set; } = new List<OwnUnit>();
		public List<Party> Parties { get; set; } = new List<Party>();
		public List<AbilityDeck> AbilityDecks { get; set; } = new List<AbilityDeck>();
		public List<OwnAbility> Abilities { get; set; } = new List<OwnAbility>();
		public List<OwnMaterial> Materials { get; set; } = new List<OwnMaterial>();
		public List<OwnFitment> Fitments { get; set; } = new List<OwnFitment>();
		public List<Present> Presents { get; set; } = new List<Present>();
		public List<MissionStatus> Missions { get; set; } = new List<MissionStatus>();
		/// <summary>unit/history: the unit ids (master) the player has owned.</summary>
		public List<int> UnitHistory { get; set; } = new List<int>();
		/// <summary>unit/list's class_log: the player character's classes (unit id) it has left, with the experience it had in each.</summary>
		public Dictionary<int, int> ClassLog { get; set; } = new Dictionary<int, int>();
		/// <summary>The store order ids whose purchase/exec granted stones (a receipt grants once).</summary>
		public List<string> PurchaseOrders { get; set; } = new List<string>();
		/// <summary>The base's facilities (facility/status), one per built or building type.</summary>
		public List<OwnFacility> Facilities { get; set; } = new List<OwnFacility>();
		/// <summary>The day (yyyy-MM-dd, Japan time) of the last login bonus given; null before the first.</summary>
		public string LoginBonusDate { get; set; }
		/// <summary>The login bonuses given so far (bonus_login_count) and the days logged in (total_login_count).</summary>
		public int LoginBonusCount { get; set; }
		public int TotalLoginCount { get; set; }
		/// <summary>Presents taken out of the box (accepted, eaten or scrapped), newest last: present/history.</summary>
		public List<Present> PresentHistory { get; set; } = new List<Present>();
		/// <summary>The player's material power per power type (ability/mpower/list's material_power_list), raised by eating presents.</summary>
		public List<MaterialPower> MaterialPowers { get; set; } = new List<MaterialPower>();

		/// <summary>Progress of the hunting stages and areas (hunt/status/list): the ones opened, with their STATUS.</summary>
		public List<HuntStatus> HuntStages { get; set; } = new List<HuntStatus>();
		public List<HuntStatus> HuntAreas { get; set; } = new List<HuntStatus>();
		/// <summary>The scenarios read (hunt/scenario/history), in order.</summary>
		public List<int> ScenarioHistory { get; set; } = new List<int>();
		/// <summary>The user ids of the player's friends.</summary>
		public List<int> Friends { get; set; } = new List<int>();
		/// <summary>The endless dungeon's record (hunt2/status).</summary>
		public EndlessRecord Endless { get; set; } = new EndlessRecord();

		/// <summary>The reply of the hunt being played (with its current_status), answered again by hunt/play/recovery; null when none.</summary>
		public JsonObject Hunt { get; set; }
		/// <summary>The same for the endless dungeon (hunt2/…).</summary>
		public JsonObject EndlessHunt { get; set; }
		/// <summary>The player's part in the territory war (matched at its first war/status); null before.</summary>
		public PlayerWar War { get; set; }

		/// <summary>The players a friend request was sent to.</summary>
		public List<int> FriendRequests { get; set; } = new List<int>();
		/// <summary>The players whose friend request waits for the player's answer (friend/notification/list).</summary>
		public List<int> FriendNotifications { get; set; } = new List<int>();
		/// <summary>The greetings other players sent the player (chat/list), and those the player sent (chat/send).</summary>
		public List<ChatMessageState> ChatMessages { get; set; } = new List<ChatMessageState>();
		public List<ChatMessageState> SentChatMessages { get; set; } = new List<ChatMessageState>();
	}

	/// <summary>An owned unit, as unit/list sends it (API.UnitData).</summary>
	public sealed class OwnUnit
	{
		public int Id { get; set; }
		public int UnitId { get; set; }
		public int Lv { get; set; }
		public int LvCap { get; set; }
		public int Exp { get; set; }
		public int Color { get; set; }
		public int FitmentId { get; set; }
		public int Lock { get; set; }
		/// <summary>log.count_hunting: hunts taken part in (an evolution condition).</summary>
		public int CountHunting { get; set; }
		/// <summary>log.material_power_map: material power id → power fed to the unit (an evolution condition).</summary>
		public Dictionary<int, int> MaterialPowerMap { get; set; } = new Dictionary<int, int>();
	}

	/// <summary>A party (API.DeckData): 9 cells of {type (0 empty, 1 player, 2 unit, 3 friend), id (own unit id)}.</summary>
	public sealed class Party
	{
		public int DeckId { get; set; }
		public List<PartyCell> Cells { get; set; } = new List<PartyCell>();
	}

	public sealed class PartyCell
	{
		public int Type { get; set; }
		public int Id { get; set; }
	}

	/// <summary>A hunting stage's or area's progress: STATUS 1 open, 2 played, 3 cleared, 4 completed.</summary>
	public sealed class HuntStatus
	{
		public int Id { get; set; }
		public int Status { get; set; }
	}

	/// <summary>The endless dungeon's record: runs, enemies defeated (score), deepest floor.</summary>
	public sealed class EndlessRecord
	{
		public int PlayCount { get; set; }
		public int EnemyScore { get; set; }
		public int MaxFloor { get; set; }
	}

	/// <summary>A set of abilities taken to a hunt.</summary>
	public sealed class AbilityDeck
	{
		public int DeckId { get; set; }
		public List<int> Abilities { get; set; } = new List<int>();
	}

	/// <summary>An owned ability (API.AbilityData, web form): id, lost, protect.</summary>
	public sealed class OwnAbility
	{
		public int Id { get; set; }
		public int Lost { get; set; }
		public int Protect { get; set; }
	}

	/// <summary>Owned materials (API.MaterialData, web form): id, num, flag (lock).</summary>
	public sealed class OwnMaterial
	{
		public int Id { get; set; }
		public int Num { get; set; }
		public int Flag { get; set; }
		/// <summary>How many were ever sold to the smithy (opens its recipes).</summary>
		public int SellVolume { get; set; }
		/// <summary>How many the smithy keeps from what was sold (spent by equip/make).</summary>
		public int StockVolume { get; set; }
	}

	/// <summary>A facility of the base (facility_list type 1 home … 10 guild).</summary>
	public sealed class OwnFacility
	{
		public int Type { get; set; }
		public int Level { get; set; }
		/// <summary>Unix seconds its building or level-up ends; 0 when none is under way.</summary>
		public long BuildEnd { get; set; }
		/// <summary>Unix seconds its production (farm, hot spring, training) started.</summary>
		public long ProductionStart { get; set; }
	}

	/// <summary>Owned equipment (API.FitmentData, web form).</summary>
	public sealed class OwnFitment
	{
		public int Id { get; set; }
		public int Num { get; set; }
		public int Flag { get; set; }
		public int Open { get; set; }
		public int EatFlg { get; set; }
		public int MakeFlag { get; set; }
	}

	/// <summary>The player's material power of one type (material_power_list: id, num).</summary>
	public sealed class MaterialPower
	{
		public int Id { get; set; }
		public int Num { get; set; }
	}

	/// <summary>A present in the box (API.PresentData).</summary>
	public sealed class Present
	{
		public int PresentId { get; set; }
		public int FromType { get; set; }
		public int Type { get; set; }
		public int Id { get; set; }
		public int Volume { get; set; }
		public int Color { get; set; }
		public string Message { get; set; }
		public long TimeGet { get; set; }
		public long TimeLimit { get; set; }
		/// <summary>When it left the box (0 while in it).</summary>
		public long TimeOutput { get; set; }
		/// <summary>How it left the box (API.PresentData.OutputType: 1 accepted, 2 scrapped, 3 eaten); 0 while in it.</summary>
		public int OutputType { get; set; }
	}

	/// <summary>A mission's progress (API.MissionStatusList).</summary>
	public sealed class MissionStatus
	{
		public int MissionId { get; set; }
		public int Status { get; set; }
		public int CurrentNum { get; set; }
		public long LimitDate { get; set; }
	}

	/// <summary>The server's whole state: the seeded world and the one player.</summary>
	public sealed class ServerState
	{
		internal static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
		{
			PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower,
			Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
			ReadCommentHandling = JsonCommentHandling.Skip,
		};

		public Seed Seed { get; private set; }
		public PlayerState Player { get; set; }
		/// <summary>The id the next sign-up gets.</summary>
		public int NextUserId { get; set; }
		/// <summary>The guilds (the seed's, and those the player made), with their members and notices.</summary>
		public List<GuildState> Guilds { get; set; } = new List<GuildState>();
		/// <summary>The server's clock and dice (GameServer.Clock and GameServer.RandomSeed at the start).</summary>
		public Func<DateTimeOffset> Clock { get; set; } = () => DateTimeOffset.UtcNow;
		public Random Random { get; set; } = new Random();

		/// <summary>Unix seconds by the server's clock.</summary>
		public long Now => Clock().ToUnixTimeSeconds();

		/// <summary>signup/pre handed out: id → (check_id, key), waiting for signup/exec.</summary>
		internal Dictionary<int, (int CheckId, string Key)> PendingSignups { get; } = new Dictionary<int, (int, string)>();

		/// <summary>A fresh state from the seed file.</summary>
		public static ServerState FromSeed(string _seedPath)
		{
			Seed seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(_seedPath), JsonOptions);
			ServerState state = new ServerState { Seed = seed, Player = Copy(seed.Player) };
			state.Guilds = JsonSerializer.Deserialize<List<GuildState>>(JsonSerializer.Serialize(seed.Guilds, JsonOptions), JsonOptions);
			state.NextUserId = state.Player.UserId + 1;
			return state;
		}

		/// <summary>What time brings, before and after each request: the stamina that came back, the other players' answers in guilds.</summary>
		public void PassTime()
		{
			long now = Now;
			UserHandlers.RecoverStamina(Player, now);
			SocialHandlers.OthersAnswer(this, now);
		}

		/// <summary>Puts back the player and id counter written by Save.</summary>
		public void LoadSaved(string _statePath)
		{
			Saved saved = JsonSerializer.Deserialize<Saved>(File.ReadAllText(_statePath), JsonOptions);
			Player = saved.Player;
			NextUserId = saved.NextUserId;
			if (saved.Guilds != null)
			{
				Guilds = saved.Guilds;
			}
		}

		public void Save(string _statePath)
		{
			File.WriteAllText(_statePath, JsonSerializer.Serialize(new Saved { Player = Player, NextUserId = NextUserId, Guilds = Guilds }, JsonOptions));
		}

		/// <summary>A deep copy (new players are made from the template this way).</summary>
		public static PlayerState Copy(PlayerState _player)
		{
			return JsonSerializer.Deserialize<PlayerState>(JsonSerializer.Serialize(_player, JsonOptions), JsonOptions);
		}

		/// <summary>The rows of a master table (e.g. "unit_list").</summary>
		public IEnumerable<JsonObject> MasterRows(string _table)
		{
			JsonArray rows = Seed.Masters[_table] as JsonArray;
			return rows == null ? Enumerable.Empty<JsonObject>() : rows.OfType<JsonObject>();
		}

		/// <summary>The row of a master table with this id, or null.</summary>
		public JsonObject MasterRow(string _table, int _id)
		{
			return MasterRows(_table).FirstOrDefault(r => (int?)r["id"] == _id);
		}

		private sealed class Saved
		{
			public int NextUserId { get; set; }
			public PlayerState Player { get; set; }
			public List<GuildState> Guilds { get; set; }
		}
	}
}

namespace GameServer
{
	/// <summary>
	/// The territory war of the world (seed.json "war"): its schedule, the fields of each extension level,
	/// the boss of each level, the other players taking part, the rewards and the points a result is worth.
	/// </summary>
	public sealed class WarWorld
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string FieldImageName { get; set; }
		public string HeaderImageName { get; set; }
		/// <summary>Unix times the war is held between.</summary>
		public long StartDate { get; set; }
		public long EndDate { get; set; }
		/// <summary>The daily phases, as hhmm from and to (WarData reads phase_scheduleN / phase_schedule_endN).</summary>
		public List<WarPhase> Phases { get; set; } = new List<WarPhase>();
		/// <summary>The player's group (my_result.ranking_group) and its class, 1 (D) to 5 (S), that costs and rewards are scaled by.</summary>
		public int RankingGroup { get; set; }
		public int GroupClass { get; set; }
		/// <summary>Points a battle's result_type (0 lose, 1 narrow, 2 victory, 3 great victory) is worth.</summary>
		public List<int> ResultPoints { get; set; } = new List<int>();
		/// <summary>war/myTitle of a player who has no other (war_title_list id).</summary>
		public int TitleId { get; set; }
		public List<WarField> Fields { get; set; } = new List<WarField>();
		public List<WarBoss> Bosses { get; set; } = new List<WarBoss>();
		public List<WarRival> Rivals { get; set; } = new List<WarRival>();
		/// <summary>reward.ranking_reward / phase_reward ({range_from, range_to, reward_list}) and point_reward ({point, reward_list}), as the client reads them.</summary>
		public JsonArray RankingReward { get; set; }
		public JsonArray PhaseReward { get; set; }
		public JsonArray PointReward { get; set; }
	}

	public sealed class WarPhase
	{
		public int Start { get; set; }
		public int End { get; set; }
	}

	/// <summary>A field of the map: its id within its extension level (the boss's is the last), whether the boss holds it, its position "x,y,z".</summary>
	public sealed class WarField
	{
		public int Level { get; set; }
		public int Id { get; set; }
		public int Boss { get; set; }
		public string Pos { get; set; }
	}

	/// <summary>The boss of an extension level (reward.enemy_reward) and what beating it the first time gives ({type, id, volume}).</summary>
	public sealed class WarBoss
	{
		public int ExtensionLevel { get; set; }
		public string Name { get; set; }
		public string Image { get; set; }
		public int TotalHp { get; set; }
		public int TotalDef { get; set; }
		public JsonArray Reward { get; set; }
	}

	/// <summary>Another player taking part in the war: its leader unit, strength and records.</summary>
	public sealed class WarRival
	{
		public int Id { get; set; }
		public string UserName { get; set; }
		public int UnitId { get; set; }
		public int UnitLevel { get; set; }
		public int MercenaryLevel { get; set; }
		public int TotalHp { get; set; }
		public int TotalDef { get; set; }
		public int TotalPoint { get; set; }
		public int PhasePoint { get; set; }
		public int ThrowCount { get; set; }
		public int ComboCount { get; set; }
	}

	/// <summary>The player's war: the level reached, the rivals matched on its fields, what is taken, the records and the battle being played.</summary>
	public sealed class PlayerWar
	{
		public int WarId { get; set; }
		public int ExtensionLevel { get; set; }
		/// <summary>The rivals on the fields of the level: key_num (the field) → rival id and whether it is beaten.</summary>
		public List<WarMatch> Matches { get; set; } = new List<WarMatch>();
		public bool BossCleared { get; set; }
		/// <summary>The extension levels whose boss has been beaten (its reward is given once).</summary>
		public List<int> BossesBeaten { get; set; } = new List<int>();
		public int Phase { get; set; }
		public int TotalPoint { get; set; }
		public int PhasePoint { get; set; }
		public int ThrowCount { get; set; }
		public int ComboCount { get; set; }
		public int TitleId { get; set; }
		/// <summary>The rival being fought (0 the boss); null when no battle is on.</summary>
		public int? BattleRivalId { get; set; }
	}

	public sealed class WarMatch
	{
		public int KeyNum { get; set; }
		public int RivalId { get; set; }
		public int Status { get; set; }
	}
}

namespace GameServer
{
	/// <summary>A greeting (chat_message_list's num) from one player to another.</summary>
	public sealed class ChatMessageState
	{
		public int Id { get; set; }
		public int FromUserId { get; set; }
		public int ToUserId { get; set; }
		public int MsgNum { get; set; }
		/// <summary>Unix seconds it was sent.</summary>
		public long SendDatetime { get; set; }
	}

	/// <summary>A guild (API.Guild): its settings, master, members and notices.</summary>
	public sealed class GuildState
	{
		/// <summary>Status: 1 active, 2 broken up (the numbers are picked here; the client does not read them).</summary>
		public const int Active = 1;
		public const int BrokenUp = 2;

		public int Id { get; set; }
		public string Name { get; set; }
		/// <summary>The mercenary level a player needs to join (GuildData.Statics.GUILD_JOIN_CONDITION_INT).</summary>
		public int JoinCondition { get; set; }
		/// <summary>GuildData.Statics.GUILD_POLICY_INT.</summary>
		public int Policy { get; set; }
		public int MasterUserId { get; set; }
		public long Created { get; set; }
		public int Status { get; set; } = Active;
		public List<GuildMemberState> Members { get; set; } = new List<GuildMemberState>();
		public List<GuildNotice> Notices { get; set; } = new List<GuildNotice>();
	}

	public sealed class GuildMemberState
	{
		public int UserId { get; set; }
		/// <summary>Unix seconds the member joined.</summary>
		public long Created { get; set; }
	}

	/// <summary>A guild notice: a join request (from the applicant), an invitation or a change of master (from the master), until answered.</summary>
	public sealed class GuildNotice
	{
		public const int JoinRequest = 1;
		public const int Invite = 2;
		public const int ChangeMaster = 3;

		/// <summary>Status: waiting, then accepted, denied or cancelled (the client's RespondType numbers for the answers).</summary>
		public const int Waiting = 0;
		public const int Accepted = 1;
		public const int Denied = 2;
		public const int Cancelled = 3;

		public int Id { get; set; }
		public int Type { get; set; }
		public int FromUserId { get; set; }
		public int ToUserId { get; set; }
		public long Created { get; set; }
		public int Status { get; set; }
	}
}
