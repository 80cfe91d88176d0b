using UnityEngine;
using Xunit;

namespace Program.Tests
{
	[Collection("player")]
	public class TitleTests
	{
		/// <summary>The seeded returning player (saved id and password, tutorial finished) logs in, loads the master data and is handed over to HomeScene.</summary>
		[Fact]
		public void ReturningPlayerReachesHome()
		{
			using (PlayerSession session = PlayerSession.ReturningPlayer())
			{
				Assert.Equal("HomeScene", Application.loadedLevelName);
			}
		}
	}
}
