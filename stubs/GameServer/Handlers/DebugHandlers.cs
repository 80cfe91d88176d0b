// Stands in for the game's server: the debug menu's operations (debug/operation, CmpDebugOperationScene), each applied
// to the player's state. The amounts are added (never below 0); the clears empty what the player holds.
using System;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class DebugHandlers
	{
		/// <summary>CmpDebugOperationScene.RequestType + 1: the "type" the scene sends.</summary>
		public static class Operation
		{
			public const int Stamina = 1;
			public const int FriendPoint = 2;
			public const int Food = 3;
			public const int Gold = 4;
			public const int FreeStone = 5;
			public const int PaidStone = 6;
			public const int AddUnit = 7;
			public const int ClearHuntingStage = 8;
			public const int ClearMission = 9;
			public const int ClearPresent = 10;
			public const int ClearMaterial = 11;
			public const int ClearFitment = 12;
			public const int ClearAbilityAndMaterialPower = 13;
		}

		/// <summary>MissionStatusList.status_ of a mission under way.</summary>
		private const int MissionUnderWay = 1;

		public static void Register(GameServer _server)
		{
			_server.Add("debug/operation", DebugOperation);
		}

		/// <summary>{type, value}: the operation applied to the player (value: the amount added, or the master id of the unit given).</summary>
		private static JsonObject DebugOperation(Request _req)
		{
			PlayerState player = _req.Player;
			int value = _req.Int("value");
			switch (_req.Int("type"))
			{
				case Operation.Stamina:
					player.Stamina = Add(player.Stamina, value);
					break;
				case Operation.FriendPoint:
					player.FriendPoint = Add(player.FriendPoint, value);
					break;
				case Operation.Food:
					player.Food = Add(player.Food, value);
					break;
				case Operation.Gold:
					player.Money = Add(player.Money, value);
					break;
				case Operation.FreeStone:
					player.SstoneFree = Add(player.SstoneFree, value);
					break;
				case Operation.PaidStone:
					player.SstonePaid = Add(player.SstonePaid, value);
					break;
				case Operation.AddUnit:
					if (_req.State.MasterRow("unit_list", value) == null)
					{
						throw new ServerError(ErrorCode.ServiceInvalidParameter, "そのユニットはありません。");
					}
					UnitHandlers.AddUnit(player, value);
					break;
				case Operation.ClearHuntingStage:
					player.HuntStages.Clear();
					player.HuntAreas.Clear();
					break;
				case Operation.ClearMission:
					foreach (MissionStatus mission in player.Missions)
					{
						mission.Status = MissionUnderWay;
						mission.CurrentNum = 0;
					}
					break;
				case Operation.ClearPresent:
					player.Presents.Clear();
					break;
				case Operation.ClearMaterial:
					player.Materials.Clear();
					break;
				case Operation.ClearFitment:
					player.Fitments.Clear();
					break;
				case Operation.ClearAbilityAndMaterialPower:
					player.Abilities.Clear();
					player.AbilityDecks.Clear();
					player.MaterialPowers.Clear();
					break;
				default:
					throw new ServerError(ErrorCode.ServiceInvalidParameter, "その操作はありません。");
			}
			return null;
		}

		private static int Add(int _now, int _value)
		{
			return Math.Max(0, _now + _value);
		}
	}
}
