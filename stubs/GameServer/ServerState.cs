// Stands in for the game's server: the world it serves (seed.json) and the one player it keeps.
// The JSON names are the client's own (snake_case), so the seed file reads like the server's replies.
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
		/// <summary>What signup/exec gives a new player (id and password are set then).</summary>
		public PlayerState NewPlayer { get; set; }
		/// <summary>The player the server knows from the start.</summary>
		public PlayerState Player { get; set; }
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
		/// <summary>Material power by power type (material_power_type_list id), raised by ability/mpower/convert.</summary>
		public List<MaterialPower> MaterialPowers { get; set; } = new List<MaterialPower>();

		/// <summary>The reply of the hunt being played (with its current_status), answered again by hunt/play/recovery; null when none.</summary>
		public JsonObject Hunt { get; set; }
		/// <summary>The same for the endless dungeon (hunt2/…).</summary>
		public JsonObject EndlessHunt { get; set; }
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
		/// <summary>signup/pre handed out: id → (check_id, key), waiting for signup/exec.</summary>
		internal Dictionary<int, (int CheckId, string Key)> PendingSignups { get; } = new Dictionary<int, (int, string)>();

		/// <summary>A fresh state from the seed file.</summary>
		public static ServerState FromSeed(string _seedPath)
		{
			Seed seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(_seedPath), JsonOptions);
			ServerState state = new ServerState { Seed = seed, Player = Copy(seed.Player) };
			state.NextUserId = state.Player.UserId + 1;
			return state;
		}

		/// <summary>Puts back the player and id counter written by Save.</summary>
		public void LoadSaved(string _statePath)
		{
			Saved saved = JsonSerializer.Deserialize<Saved>(File.ReadAllText(_statePath), JsonOptions);
			Player = saved.Player;
			NextUserId = saved.NextUserId;
		}

		public void Save(string _statePath)
		{
			File.WriteAllText(_statePath, JsonSerializer.Serialize(new Saved { Player = Player, NextUserId = NextUserId }, JsonOptions));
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
		}
	}
}
