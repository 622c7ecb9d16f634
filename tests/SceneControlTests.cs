using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Application.Tests
{
	/// <summary>
	/// The scene switching rules that every menu rests on, through the stage and its Unit menu.
	/// </summary>
	public class SceneControlTests
	{
		/// <summary>
		/// The Loading scene is gone once the stage is loaded in its place; a menu scene comes in
		/// through ReleasingMemory and hides the stage, and going back shows the same stage again.
		/// </summary>
		[Fact]
		public void AMenuLoadsThroughReleasingMemoryAndBackShowsTheSameStage()
		{
			TestGame game = TestGame.AtStage();
			Assert.DoesNotContain("scene Loading", game.Screen());
			GameObject stage = GameObject.Find("Scene");
			game.Run("press TopMenuCanvas/CommonMenuController.Open", "press MainMenuController.OnUnitButton", "wait 1.5");
			Assert.Equal("Unit", TestGame.ActiveScene());
			Assert.Contains("[scene] unloaded ReleasingMemory", game.Log);
			Assert.DoesNotContain("scene ReleasingMemory", game.Screen());
			Assert.DoesNotContain("stageInfoBox", game.Screen());

			game.Run("press UnitScene.OnBackButton", "wait 1.5");
			Assert.Equal("Stage", TestGame.ActiveScene());
			Assert.Same(stage, GameObject.Find("Scene"));
			Assert.Single(game.Log.Split('\n'), line => line == "[scene] loaded Stage");
			Assert.DoesNotContain("UnitScene", game.Screen());
		}
	}
}
