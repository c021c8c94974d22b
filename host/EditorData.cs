// What the editor held beyond the scripts, as far as the code depends on it: the prefabs the code loads, and
// what the code finds on the objects that scenes refer to.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the code looks up on the objects it is given, keyed "Class.field" (a serialized field) or "Class"
/// (a component): the components beside a reference (the code's GetComponent on it, or its .collider),
/// the prefabs (by Resources path, or by "Class.field" for a prefab reference) built with the components the
/// code reads on their instances, the number of entries of an array the code indexes, and the few values
/// the editor set that the code waits on (a tween's start and "On Finished"). Any other prefab is blank.
/// </summary>
public static class EditorData
{
	static readonly Dictionary<string, Type[]> s_beside = new Dictionary<string, Type[]>
	{
		{ "UnitSingleAnimController", new[] { typeof(Animator) } },
		{ "MainMenuController.PanelStore", new[] { typeof(MenuStore) } },
		{ "MainMenuController.PanelReplayMission", new[] { typeof(MenuPickMission) } },
		{ "MainMenuController.PanelCampaignMenu", new[] { typeof(CampaignMenuController) } },
		{ "MainMenuController.PanelPatchNotes", new[] { typeof(MenuUINewAdditions) } },
		{ "MainMenuController.PanelOptionsMenu", new[] { typeof(MenuOptions) } },
		{ "MainMenuController.PanelCredits", new[] { typeof(CreditsMenu) } },
		{ "GameUIScoreboard.PipTemplate", new[] { typeof(UISprite) } },
		{ "GameUIHealthPips.pipTemplate", new[] { typeof(UISprite) } },
		{ "MenuUILobbySlot.LblPlayerName", new[] { typeof(Collider) } },
		{ "GameUICommandBrowser.ButtonCommit", new[] { typeof(Collider) } },
		{ "GameUICommandBrowser.TweenLeftArrow", new[] { typeof(Collider) } },
		{ "GameUICommandBrowser.TweenRightArrow", new[] { typeof(Collider) } },
		{ "GameUICommandBrowser.TweenCommit", new[] { typeof(Collider) } },
		{ "GameUILoreShield.MeshShield", new[] { typeof(MeshRenderer), typeof(RenderQueueModifier) } },
		{ "GameUIManager.camUI", new[] { typeof(Camera) } },
		{ "HexBoard.HexSelection", new[] { typeof(HexSelection), typeof(TweenScale) } },
		{ "HexBoard.DestinationView", new[] { typeof(Rigidbody) } },
	};

	static readonly Dictionary<string, Type[]> s_prefabs = new Dictionary<string, Type[]>
	{
		{ "Prefabs/HexBoard", new[] { typeof(HexBoard) } },
		{ "Prefabs/Hex", new[] { typeof(HexController), typeof(MeshRenderer), typeof(Interactable), typeof(Collider) } },
		{ "NetworkLobbyBrowserBase.PrefabServerUI", new[] { typeof(NetworkLobbyListItem) } },
		{ "NetworkOnlineLobbyBrowser.PrefabLobbyUI", new[] { typeof(NetworkChannelListItem) } },
		{ "MenuPickMission.PrefabMissionPicker", new[] { typeof(MenuPickMissionListItem) } },
		{ "MenuUINewAdditions.PrefabNote", new[] { typeof(UILabel) } },
		{ "GameUICombatResults.prefabRolledDie", new[] { typeof(GameUICombatDie) } },
		{ "GameUIUnitInfoBase.PrefabModifierButton", new[] { typeof(GameUIUnitInfoButton) } },
		{ "GameUIUnitQueue.PrefabQueueIcon", new[] { typeof(GameUIUnitQueueIcon) } },
		{ "HexBoardView.PrefabSpriteImportant", new[] { typeof(Renderer) } },
		{ "UICampaignStandingArmy.PrefabArmyUnit", new[] { typeof(GameUIDeployUnit) } },
		{ "GameUIDeploymentArea.PrefabDeployUnit", new[] { typeof(GameUIDeployUnit) } },
		{ "ProjectileOrigin.ProjectilePrefab", new[] { typeof(Projectile) } },
		{ "CampaignController.PrefabMissionPin", new[] { typeof(CampaignMapPin) } },
		{ "CampaignController.PrefabTutorialPin", new[] { typeof(CampaignMapPin) } },
	};

	const string kUnitPath = "Prefabs/Units/Unit_";
	const string kEffectPath = "Prefabs/Effects/";

	/// <summary>The effect component the code reads on an effect: a pip's, a text's or a texture's where the
	/// code asks for one, the class named after the effect where there is one, else the plain effect.</summary>
	static Type Effect(string name)
	{
		switch (name)
		{
			case "BloodSacrificeDamage":
			case "BloodSacrificeHeal":
			case "EmptyText":
			case "SearchTent":
				return typeof(EffectBillboardText);
			case "BuildingPeril":
				return typeof(EffectBillboardTexture);
		}
		if (name.StartsWith("Pip"))
		{
			return typeof(EffectPip);
		}
		Type named = typeof(EffectBase).Assembly.GetType("Effect" + name);
		return named != null && typeof(EffectBase).IsAssignableFrom(named) ? named : typeof(EffectBase);
	}

	/// <summary>A unit: its controller, its data (the type named by the path) and a view, one model or a squad.</summary>
	static GameObject Unit(SceneBuilder prefab, string name, string typeName)
	{
		UnitData.UnitType type;
		if (!Enum.TryParse(typeName, out type) || type == UnitData.UnitType.Invalid)
		{
			return null;
		}
		GameObject root = prefab.Add(name, null, typeof(UnitController));
		UnitData data = root.GetComponent<UnitData>();
		data.UnitID = type;
		Type view = data.IsSingleUnit ? typeof(UnitViewSingle) : typeof(UnitViewSquad);
		GameObject viewObject = prefab.AddChild(root, "View", view, typeof(Collider), typeof(Rigidbody));
		root.GetComponent<UnitController>().UnitView = viewObject.GetComponent<UnitViewBase>();
		return root;
	}

	/// <summary>What the editor set on a referenced component beyond the reference, where the code depends
	/// on it: a tween's start, and the method its "On Finished" calls.</summary>
	static readonly Dictionary<string, Action<Component, Component>> s_settings = new Dictionary<string, Action<Component, Component>>
	{
		{ "TransitionController.TweenVisible", (owner, tween) =>
			{
				((TweenAlpha)tween).from = 0f;
				((TweenAlpha)tween).onFinished.Add(new EventDelegate(((TransitionController)owner).TweenDone));
			} },
		{ "HexBoard", (board, _) =>
			{
				// One highlight look per highlight type, as the board's list holds; the art is missing.
				foreach (HexBoard.HexHighlightType type in Enum.GetValues(typeof(HexBoard.HexHighlightType)))
				{
					((HexBoard)board).highlightColors.Add(new HexBoard.HexHighlightColor { type = type, color = Color.white,
						sprite = Resources.Load<Sprite>("HexBoard.highlightColors") });
				}
			} },
		{ "MenuDialog.TweenScale", (owner, tween) =>
			{
				((TweenScale)tween).from = Vector3.zero;
				((TweenScale)tween).onFinished.Add(new EventDelegate(((MenuDialog)owner).OnDialogDoneShrinking));
			} },
	};

	public static void Set(string key, Component owner, Component value)
	{
		Action<Component, Component> set;
		if (s_settings.TryGetValue(key, out set))
		{
			set(owner, value);
		}
	}

	/// <summary>The arrays of which the code needs a number of entries.</summary>
	static readonly Dictionary<string, int> s_counts = new Dictionary<string, int>
	{
		{ "UICampaignMenu.MenuButtons", 3 },
		{ "GameUIMenu.MenuButtons", 4 },
	};

	public static int Count(string key)
	{
		int count;
		return s_counts.TryGetValue(key, out count) ? count : 0;
	}

	public static bool Knows(string key)
	{
		return s_prefabs.ContainsKey(key);
	}

	public static Type[] Beside(string key)
	{
		Type[] types;
		return s_beside.TryGetValue(key, out types) ? types : Type.EmptyTypes;
	}

	/// <summary>Engine.PrefabBuilder: the prefab at a path, or null for a blank one.</summary>
	public static GameObject Build(string path)
	{
		Type[] types;
		string name = path.Substring(path.LastIndexOf('/') + 1);
		SceneBuilder prefab = new SceneBuilder(true);
		GameObject root;
		if (s_prefabs.TryGetValue(path, out types))
		{
			root = prefab.Add(name, null, types);
		}
		else if (path.StartsWith(kUnitPath))
		{
			root = Unit(prefab, name, path.Substring(kUnitPath.Length));
		}
		else if (path.StartsWith(kEffectPath))
		{
			root = prefab.Add(name, null, Effect(name));
		}
		else
		{
			return null;
		}
		prefab.Finish();
		return root;
	}
}
