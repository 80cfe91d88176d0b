// Stands in for the game's server: the new player's tutorial. The client saves most tutorial states itself
// (CmpBaseScene.TutorialStatusUpdate, user/basic/set); the steps it takes without a call of its own
// (CmpBaseScene.TutorialStatusNoApiUpdate: ability learned, ability deck set, unit strengthened, first gacha, party
// set) are the server's, taken by the request that makes them.
namespace GameServer
{
	public static class TutorialHandlers
	{
		/// <summary>TutorialState.End: the tutorial is over.</summary>
		public const int End = 21;

		/// <summary>The request made in tutorial state _state moves the player's tutorial on to the next state.</summary>
		public static void Step(PlayerState _player, int _state)
		{
			if (_player.TutorialStatus == _state)
			{
				_player.TutorialStatus = _state + 1;
			}
		}
	}
}
