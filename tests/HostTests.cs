using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// The start (host/): the title scene comes up as the engine player builds it, and typed lines press the
/// menu's buttons.
/// </summary>
[Collection("Engine")]
public class HostTests : IDisposable
{
	private readonly string _saveFolder = Path.Combine(Path.GetTempPath(), "host-" + Guid.NewGuid().ToString("N"));
	private readonly List<string> _exceptions = new List<string>();
	private readonly List<string> _warnings = new List<string>();

	public HostTests()
	{
		Engine.Reset();
		Engine.PersistentDataPath = _saveFolder;
		Engine.LogWriter = null;
		Engine.Logged += OnLogged;
		GameHost.Start();
	}

	public void Dispose()
	{
		Engine.Logged -= OnLogged;
		Engine.Reset();
		Engine.LogWriter = Console.Out;
		if (Directory.Exists(_saveFolder))
		{
			Directory.Delete(_saveFolder, true);
		}
	}

	private void OnLogged(LogType type, string message)
	{
		if (type == LogType.Exception)
		{
			_exceptions.Add(message);
		}
		else if (type == LogType.Warning)
		{
			_warnings.Add(message);
		}
	}

	/// <summary>
	/// Runs frames until the condition holds (at most ten seconds of game time).
	/// </summary>
	private static bool RunUntil(Func<bool> condition)
	{
		for (int i = 0; i < 300 && !condition(); i++)
		{
			Engine.Step(1f / 30f);
		}
		return condition();
	}

	private static MainMenuController Menu
	{
		get { return UnityEngine.Object.FindObjectOfType<MainMenuController>(); }
	}

	/// <summary>
	/// The menu has started: its panels are put away and the intro screen waits for a tap.
	/// </summary>
	private static bool IntroShown()
	{
		return Menu != null && Menu.IntroMenu.gameObject.activeInHierarchy && !Menu.PanelMainMenu.gameObject.activeSelf;
	}

	[Fact]
	public void TitleScreenShowsTheMainMenu()
	{
		Assert.True(RunUntil(IntroShown));

		GameHost.Call("MenuUIIntroScreen.OnProceedIntro");

		Assert.True(RunUntil(() => Menu.PanelMainMenu.gameObject.activeInHierarchy));
		Assert.Empty(_exceptions);
	}

	[Fact]
	public void TypedLinesOpenTheStoreAndAPurchaseIsAnsweredUnpaid()
	{
		RunUntil(IntroShown);

		GameHost.Call("MainMenuController.ShowStore");
		RunUntil(() => false);
		Assert.True(Menu.PanelStore.gameObject.activeInHierarchy);

		GameHost.Call("MainMenuController.ShowUthukMissions");
		GameHost.Call("MenuDialogExpansion.BuyExpansion");
		RunUntil(() => false);

		Assert.Contains("ERROR Could not purchase !", _warnings);
		Assert.False(IAPController.UnlockedDLC1);
		Assert.False(IAPManager.Instance.WasIAPPackPurchased(IAPManager.IAPPackID.Locust));
		Assert.False(PlayerPrefs.HasKey("LocustExpansionPurchaseKey"));
		Assert.Empty(_exceptions);
	}
}
