// Stand-in for the LitJSON library (namespace LitJson).
// Four files import it (`using LitJson;`: WarRankingData.cs, WarReward.cs, WarTerritoryEnemyData.cs,
// CmpWarScene.cs) but use none of its members: their `JsonData` is the game's own class
// (GetJson, GetJsonArray, GetInt, …), not LitJSON's. So the namespace is declared empty, and must stay
// empty so that it never hides the game's `JsonData`.
namespace LitJson
{
}
