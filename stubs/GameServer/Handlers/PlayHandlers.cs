// Stands in for the game's server: what the title calls for a hunt or endless dungeon left unfinished
// (hunt/play/recovery, hunt2/play/recovery; the title's hunt/play/end|withdraw and hunt2/play/end are the hunt's own,
// in HuntHandlers.cs; a war battle's withdraw is WarHandlers'). The hunting endpoints keep Player.Hunt / Player.EndlessHunt.
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class PlayHandlers
	{
		public static void Register(GameServer _server)
		{
			_server.Add("hunt/play/recovery", HuntRecovery);
			_server.Add("hunt2/play/recovery", EndlessRecovery);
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
