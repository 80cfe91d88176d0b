using Xunit;

namespace Program.Tests
{
	[Collection("player")]
	public class BootTests
	{
		/// <summary>BootScene, started as the player starts it, fades its logos and hands over to TitleScene through FadeManager.</summary>
		[Fact]
		public void BootSceneHandsOverToTitleScene()
		{
			// A new session starts at BootScene itself. The 1200 frames cover the logos and the
			// fade.
			using (PlayerSession session = new PlayerSession())
			{
				Assert.StartsWith("scene: BootScene", session.Run("show"));
				Assert.True(session.RunUntilScene("TitleScene", 1200));
				session.Run("frames 60");
				string shown = session.Run("show");
				Assert.Contains("scene: TitleScene", shown);
				// Any version text without spaces after "Ver.".
				Assert.Matches(@"appVertionLabel_: Ver\.\S+", shown);
			}
		}
	}
}
