using System;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Program.Tests
{
	[Collection("player")]
	public class GachaTests
	{
		readonly ITestOutputHelper out_;
		public GachaTests(ITestOutputHelper _out) { out_ = _out; }

		[Fact]
		public void Explore()
		{
			using (PlayerSession session = PlayerSession.ReturningPlayer())
			{
				out_.WriteLine(session.Run("show"));
				session.Run("scene GatshaScene");
				session.Run("frames 120");
				out_.WriteLine(session.Run("show"));
			}
		}
	}
}
