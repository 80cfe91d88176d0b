// Stand-in for the Google Play Games plug-in for Unity (namespace GooglePlayGames).
// The game only imports the namespace (src/Assets/Resources/script/CmpBootScene.cs: `using GooglePlayGames;`)
// and calls none of its members, so the namespace is all there is: nothing is ever signed in.
namespace GooglePlayGames
{
}
