// Stands in for the game's server: what the title calls for a hunt or endless dungeon left unfinished
// (hunt/play/recovery|end|withdraw, hunt2/play/recovery|end); a war battle's withdraw is WarHandlers'.
// The hunt's own start and results belong to the hunting endpoints: they keep Player.Hunt / Player.EndlessHunt.
// Stands in for the game's server: what the title calls for a hunt, endless dungeon or war battle left unfinished
// (hunt/play/recovery, hunt2/play/recovery, war/battle/withdraw; the title's hunt/play/end|withdraw and hunt2/play/end
// are the hunt's own, in HuntHandlers.cs). The hunting endpoints keep Player.Hunt / Player.EndlessHunt.
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class PlayHandlers
	{
		public static void Register(GameServer _server)
		{
			_server.Add("hunt/play/recovery", HuntRecovery);
			_server.Add("hunt2/play/recovery", EndlessRecovery);
			_server.Add("hunt2/play/end", EndlessEnd);
			_server.Add("war/battle/withdraw", WarWithdraw);
		}

		/// <summary>The hunt's start reply again, with its current_status (CmpHuntingScene.StartConnectResult reads it).</summary>
		private static JsonObject HuntRecovery(Request _req)
		{
			return (JsonObject)Playing(_req.Player.Hunt).DeepClone();
		}

		private static JsonObject EndlessRecovery(Request _req)
		{
			return (JsonObject)Playing(_req.Player.EndlessHunt).DeepClone();
		}

		/// <summary>{floor_index, add_enemy_score, end_type, …}: the endless dungeon is over.</summary>
		private static JsonObject EndlessEnd(Request _req)
		{
			Playing(_req.Player.EndlessHunt);
			EndPlay(_req.Player, PlayStatus.EndlessDungeon);
			_req.Player.EndlessHunt = null;
		/// <summary>The war battle left unfinished is given up.</summary>
		private static JsonObject WarWithdraw(Request _req)
		{
			if (_req.Player.PlayStatus != PlayStatus.NowWar)
			{
				throw new ServerError(ErrorCode.NoWarIsPlaying, "バトル中ではありません。");
			}
			EndPlay(_req.Player, PlayStatus.NowWar);
			return null;
		}

		private static JsonObject Playing(JsonObject _play)
		{
			if (_play == null)
			{
				throw new ServerError(ErrorCode.HuntNotPlaying, "狩り中ではありません。");
			}
			return _play;
		}

		private static void EndPlay(PlayerState _player, int _status)
		{
			if (_player.PlayStatus == _status)
			{
				_player.PlayStatus = PlayStatus.None;
			}
		}
	}
}
