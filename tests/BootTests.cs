/*
 * Starts a fresh game and checks, by advancing game time, that the company logo and then the title
 * logo are shown before Initialize gives way to Loading and no fade is left running.
 */
using UnityEngine.SceneManagement;
using Game.Application;
using Xunit;

namespace Game.Application.Tests
{
	public class BootTests
	{
		[Fact]
		public void EachLogoFadesInTurnThenLoadingBecomesTheActiveScene()
		{
			var game = new TestGame();
			game.Run("wait 2");
			Assert.Equal("Initialize", SceneManager.GetActiveScene().name);
			Assert.Contains("logo_company", game.Screen());

			game.Run("wait 4");
			Assert.Contains("logo_title", game.Screen());

			game.Run("wait 4");
			Assert.Equal("Loading", SceneManager.GetActiveScene().name);
			Assert.False(SceneManager.GetSceneByName("Initialize").IsValid());
			Assert.False(Main.FadeManager.IsFadeing());
		}
	}
}
