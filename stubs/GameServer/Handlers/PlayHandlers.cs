// Stands in for the game's server: what the title calls for a hunt or endless dungeon left unfinished
// (hunt/play/recovery|end|withdraw, hunt2/play/recovery|end); a war battle's withdraw is WarHandlers'.
// The hunt's own start and results belong to the hunting endpoints: they keep Player.Hunt / Player.EndlessHunt.
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class PlayHandlers
	{
		public static void Register(GameServer _server)
		{
			_server.Add("hunt/play/recovery", HuntRecovery);
			_server.Add("hunt/play/end", HuntEnd);
			_server.Add("hunt/play/withdraw", HuntWithdraw);
			_server.Add("hunt2/play/recovery", EndlessRecovery);
			_server.Add("hunt2/play/end", EndlessEnd);
		}

		/// <summary>The hunt's start reply again, with its current_status (CmpHuntingScene.StartConnectResult reads it).</summary>
		private static JsonObject HuntRecovery(Request _req)
		{
			return (JsonObject)Playing(_req.Player.Hunt).DeepClone();
		}

		/// <summary>{gamble_exec_flag}: the hunt is over.</summary>
		private static JsonObject HuntEnd(Request _req)
		{
			Playing(_req.Player.Hunt);
			EndPlay(_req.Player, PlayStatus.NowHunting);
			_req.Player.Hunt = null;
			return null;
		}

		/// <summary>The hunt is given up.</summary>
		private static JsonObject HuntWithdraw(Request _req)
		{
			return HuntEnd(_req);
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
