// Stand-in for the SimpleJSON library (namespace SimpleJSON).
// One file imports it (src/CmpHomeScene.cs: `using SimpleJSON;`) and uses none of
// its members (no JSONNode, JSON.Parse, …), so the namespace is declared empty.
namespace SimpleJSON
{
}
