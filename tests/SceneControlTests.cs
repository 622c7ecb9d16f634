using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using StandIn;
using Game.Application;
using Game.System;
using Xunit;

namespace Game.Application.Tests
{
	/// <summary>
	/// The scene switching rules that every menu rests on, on two plain scenes.
	/// </summary>
	public class SceneControlTests
	{
		private readonly SceneControl control;

		public SceneControlTests()
		{
			Engine.Reset();
			Engine.DataDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Engine.Out = TextWriter.Null;
			Engine.RegisterScene("Home", () => new GameObject("Scene_Root"));
			Engine.RegisterScene("Menu", () => new GameObject("Scene_Root"));
			Engine.RegisterScene("ReleasingMemory", () => new GameObject("ReleasingMemory").AddComponent<ReleasingMemory>());
			Engine.LoadFirstScene("Home");
			control = Main.SceneControl;
			Engine.Step();
		}

		private static GameObject Root(string scene)
		{
			return SceneManager.GetSceneByName(scene).GetRootGameObjects()[0];
		}

		[Fact]
		public void AdditiveLoadPassesThroughReleasingMemoryAndHidesThePreviousRoot()
		{
			control.loadScene("Menu", LoadSceneMode.Additive);
			Assert.True(control.is_releasingMemory_mode);
			Assert.Contains("ReleasingMemory", control.LoadedScene);
			Assert.DoesNotContain("Menu", control.LoadedScene);

			Engine.Run(1f);

			Assert.Equal("Menu", SceneManager.GetActiveScene().name);
			Assert.False(SceneManager.GetSceneByName("ReleasingMemory").IsValid());
			Assert.False(Root("Home").activeSelf);
			Assert.True(Root("Menu").activeSelf);
		}

		[Fact]
		public void AListedSceneIsShownAgainNotReloaded()
		{
			GameObject home = Root("Home");
			control.loadScene("Menu", LoadSceneMode.Additive);
			Engine.Run(1f);

			control.loadScene("Home", LoadSceneMode.Additive);
			Engine.Run(1f);

			Assert.Equal("Home", SceneManager.GetActiveScene().name);
			Assert.Same(home, Root("Home"));
			Assert.True(home.activeSelf);
			Assert.False(Root("Menu").activeSelf);
		}

		[Fact]
		public void LoadBeforeSceneSwapsStraightBack()
		{
			control.loadScene("Menu", LoadSceneMode.Additive);
			Engine.Run(1f);

			Assert.Null(control.loadBeforeScene(LoadSceneMode.Additive));
			Assert.False(control.is_releasingMemory_mode);
			Engine.Step();

			Assert.Equal("Home", SceneManager.GetActiveScene().name);
			Assert.Equal("Menu", control.before_scene);
			Assert.True(Root("Home").activeSelf);
		}

		[Fact]
		public void SingleLoadLeavesOnlyTheNewScene()
		{
			control.loadScene("Menu", LoadSceneMode.Single);
			Engine.Run(1f);

			Assert.Equal("Menu", SceneManager.GetActiveScene().name);
			Assert.False(SceneManager.GetSceneByName("Home").IsValid());
			Assert.Equal(new[] { "Menu" }, control.LoadedScene);
		}
	}
}
