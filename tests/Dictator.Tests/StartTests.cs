/*
 * Boots the main menu into a fresh temp folder and checks the title and the enabled menu buttons,
 * then that Back on the main menu quits the player.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void MainMenuShowsTitleAndButtons_BackQuits()
	{
		var data = Path.Combine(Path.GetTempPath(), "dictator-start-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		UnityEngine.Player.RegisterScene("mainMenu", typeof(MainMenu), typeof(TouchHelper));
		UnityEngine.Player.RegisterScene("game", typeof(GameBehaviour), typeof(TouchHelper));
		UnityEngine.Player.Start("mainMenu", data);
		UnityEngine.Player.RunSeconds(1);

		var screen = UnityEngine.Player.LastScreen;
		Assert.Contains(screen, i => i.Text == "DICTATOR");
		foreach (var text in new[] { "Play", "Google Play Games", "Rate us", "Buy full version" })
			Assert.Contains(screen, i => i.Kind == "Button" && i.Text == text && !i.Disabled);

		// Back on the main menu quits rather than going to another scene.
		UnityEngine.Player.Back();
		Assert.True(UnityEngine.Player.HasQuit);
		UnityEngine.Player.Stop();
	}
}
