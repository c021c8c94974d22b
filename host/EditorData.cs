// What the editor held beyond the scripts, as far as the code depends on it: the prefabs the code loads, and
// what the code finds on the objects that scenes refer to.
using System;
using System.Collections.Generic;
using System.Reflection;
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
		{ "UnitSingleAnimController.MovingGameObject", new[] { typeof(SkinnedMeshRenderer) } },
		{ "UnitSingleAnimController.IdleGameObject", new[] { typeof(MeshRenderer) } },
		{ "MainMenuController.PanelStore", new[] { typeof(MenuStore) } },
		{ "MainMenuController.PanelReplayMission", new[] { typeof(MenuPickMission) } },
		{ "MainMenuController.PanelCampaignMenu", new[] { typeof(CampaignMenuController) } },
		{ "MainMenuController.PanelPatchNotes", new[] { typeof(MenuUINewAdditions) } },
		{ "MainMenuController.PanelOptionsMenu", new[] { typeof(MenuOptions) } },
		{ "MainMenuController.PanelCredits", new[] { typeof(CreditsMenu) } },
		// The online browser lists the game servers of the online lobby server while it shows.
		{ "NetworkOnlineLobbyBrowser", new[] { typeof(TNTcpLobbyClient) } },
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
		{ "CreditsMenu.ScrollView", new[] { typeof(UIPanel) } },
	};

	static readonly Dictionary<string, Type[]> s_prefabs = new Dictionary<string, Type[]>
	{
		{ "Prefabs/HexBoard", new[] { typeof(HexBoard) } },
		{ "Prefabs/Hex", new[] { typeof(HexController), typeof(MeshRenderer) } },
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
		// The lore cards Plunder, Ransack and Pillage layer their effect against a lore label.
		{ kEffectPath + "Plunder", new[] { typeof(EffectBase), typeof(RenderQueueModifier) } },
		{ kEffectPath + "Pillage", new[] { typeof(EffectBase), typeof(RenderQueueModifier) } },
		{ kEffectPath + "PillageEnemy", new[] { typeof(EffectBase), typeof(RenderQueueModifier) } },
	};

	const string kHexPath = "Prefabs/Hex";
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
		UnitValues values;
		bool known = s_units.TryGetValue(type, out values);
		List<Type> components = new List<Type> { typeof(UnitController) };
		components.AddRange(values.Abilities ?? Type.EmptyTypes);
		GameObject root = prefab.Add(name, null, components.ToArray());
		UnitData data = root.GetComponent<UnitData>();
		data.UnitID = type;
		if (known)
		{
			values.Set(data);
			if (!data.IsSingleUnit)
			{
				// A squad of models: the hit penalty at one model left (UnitAbilityWeakens).
				root.AddComponent<UnitAbilityWeakens>();
			}
		}
		foreach (UnitAbilityBase ability in root.GetComponents<UnitAbilityBase>())
		{
			SetAbility(ability, data);
		}
		Type view = data.IsSingleUnit ? typeof(UnitViewSingle) : typeof(UnitViewSquad);
		GameObject viewObject = prefab.AddChild(root, "View", view, typeof(Collider), typeof(Rigidbody));
		root.GetComponent<UnitController>().UnitView = viewObject.GetComponent<UnitViewBase>();
		UnitViewSquad squad = viewObject.GetComponent<UnitViewSquad>();
		if (squad != null)
		{
			// One model per point of health.
			squad.SquadModels = new UnitSingleAnimController[data.MaxHP];
			for (int i = 0; i < data.MaxHP; i++)
			{
				squad.SquadModels[i] = prefab.AddChild(viewObject, "Model" + i, typeof(UnitSingleAnimController)).GetComponent<UnitSingleAnimController>();
			}
		}
		return root;
	}

	/// <summary>
	/// The values the editor set on a unit prefab: its UnitData and the ability components on it. No data
	/// file holds them, so these stand in, chosen plainly from the code: keywords from the unit's name
	/// (guard, archer, rider, golem, mage) and the checks of its command card (Onslaught: Infantry and
	/// Melee, Darken the Skies: Archer, Mounted Charge and Predator: Cavalry), Legend for Immovable's
	/// "Legend ability"; ranged units (GameUICombatDie's bullseye list) attack at 2 hexes and the rest at 1
	/// ("should be 1 or 2", PhaseAttack); cavalry moves 2 and the rest 1; 4 HP (a squad's 4 models, "one
	/// model per point of health", its Formation placing the last 3), a hero (UnitData.IsHeroUnit) 6;
	/// 3 dice, 4 for units costing 6 or more (UnitData's costs), above the forest's cap of 2. The abilities
	/// are those the code ties to the unit type: UnitData.GetAbilitiesForUnit (with its levels), the heroic
	/// die faces (GameUICombatDie.GetDieFaceForHeroic), the ranged units' bullseye (UnitAbilityRanged), the
	/// baron's (WinConditionEscortBaron), Ravos's Consume and the Doom Bringer's Burrow (their effects'
	/// names), the bandits' forest rule. The caravan and the livestock are the missions' NPCs (found by
	/// PlayerController.FindNPCUnits, moved by their win conditions and NPCWanderController, never ordered).
	/// </summary>
	struct UnitValues
	{
		public int MaxHP, MoveRadius, AttackRadius, CombatValue;
		public bool Npc;
		public UnitData.UnitKeyword Keywords;
		public Type[] Abilities;

		public UnitValues(int maxHP, int move, int attack, int combat, UnitData.UnitKeyword keywords, params Type[] abilities)
		{
			MaxHP = maxHP;
			MoveRadius = move;
			AttackRadius = attack;
			CombatValue = combat;
			Keywords = keywords;
			Abilities = abilities;
			Npc = false;
		}

		public void Set(UnitData data)
		{
			data.MaxHP = data.CurrentHP = MaxHP;
			data.MoveRadius = MoveRadius;
			data.AttackRadius = AttackRadius;
			data.CombatValue = CombatValue;
			data.Keywords = Keywords;
			data.IsRanged = data.HasKeyword(UnitData.UnitKeyword.Ranged);
			data.IsNPC = Npc;
			data.IsOrderable = !Npc;
			data.AttackAnimationDuration = 1f;
			data.HeroicAnimationDuration = 1f;
			data.DeathAnimationDuration = UnitViewBase.kDeathDuration;
		}
	}

	const UnitData.UnitKeyword kFoot = UnitData.UnitKeyword.Foot | UnitData.UnitKeyword.Infantry | UnitData.UnitKeyword.Melee;
	const UnitData.UnitKeyword kArcher = UnitData.UnitKeyword.Foot | UnitData.UnitKeyword.Archer | UnitData.UnitKeyword.Ranged;
	const UnitData.UnitKeyword kRider = UnitData.UnitKeyword.Cavalry | UnitData.UnitKeyword.Melee;
	const UnitData.UnitKeyword kCreature = UnitData.UnitKeyword.Creature | UnitData.UnitKeyword.Melee;
	const UnitData.UnitKeyword kRanged = UnitData.UnitKeyword.Foot | UnitData.UnitKeyword.Ranged;

	/// <summary>The skirmish armies' units (Mission.XElementAddAllStandardDeploymentUnitsForFaction), those missions place and the missions' NPCs.</summary>
	static readonly Dictionary<UnitData.UnitType, UnitValues> s_units = new Dictionary<UnitData.UnitType, UnitValues>
	{
		{ UnitData.UnitType.Daqan_CitadelGuard, new UnitValues(4, 1, 1, 3, kFoot, typeof(UnitAbilityPursue), typeof(UnitAbilitySuperiorTactics)) },
		{ UnitData.UnitType.Daqan_YeomanArcher, new UnitValues(4, 1, 2, 3, kArcher, typeof(UnitAbilityRanged), typeof(UnitAbilityDoubleShot)) },
		{ UnitData.UnitType.Daqan_RiverwatchRider, new UnitValues(4, 2, 1, 4, kRider, typeof(UnitAbilityVigilant), typeof(UnitAbilityFlanking)) },
		{ UnitData.UnitType.Daqan_RuneGolem, new UnitValues(4, 1, 1, 4, kCreature | UnitData.UnitKeyword.Legend, typeof(UnitAbilityImmovable), typeof(UnitAbilityStunningBlow)) },
		{ UnitData.UnitType.Daqan_Roc, new UnitValues(4, 1, 1, 4, kCreature, typeof(UnitAbilityMobility), typeof(UnitAbilityFlying)) },
		{ UnitData.UnitType.Daqan_KelleranCavalry, new UnitValues(4, 2, 1, 4, kRider) },
		{ UnitData.UnitType.Daqan_Baron, new UnitValues(6, 1, 1, 4, kFoot | UnitData.UnitKeyword.Legend, typeof(UnitAbilityPursue), typeof(UnitAbilityImmovable)) },
		{ UnitData.UnitType.Daqan_Ironbound, new UnitValues(4, 1, 1, 4, kFoot) },
		// Campaign 10A's peasants (WinCondition10ADefense): two models, no weapon to speak of, a die.
		{ UnitData.UnitType.Daqan_Peasant, new UnitValues(2, 1, 1, 1, UnitData.UnitKeyword.Foot) },
		{ UnitData.UnitType.Daqan_GreyhavenBattlemage, new UnitValues(4, 1, 2, 3, kRanged | UnitData.UnitKeyword.Caster, typeof(UnitAbilityRanged)) },
		{ UnitData.UnitType.Uthuk_BloodHarvester, new UnitValues(4, 1, 1, 3, kFoot, typeof(UnitAbilityFrenzy)) },
		{ UnitData.UnitType.Uthuk_ViperLegion, new UnitValues(4, 1, 2, 3, kArcher, typeof(UnitAbilityRanged), typeof(UnitAbilityViperBite)) },
		{ UnitData.UnitType.Uthuk_Fleshripper, new UnitValues(4, 2, 1, 4, kRider | UnitData.UnitKeyword.Creature, typeof(UnitAbilityBloodthirst)) },
		{ UnitData.UnitType.Uthuk_Obscene, new UnitValues(4, 1, 1, 4, kCreature) },
		{ UnitData.UnitType.Uthuk_ChaosLord, new UnitValues(4, 1, 1, 4, UnitData.UnitKeyword.Melee, typeof(UnitAbilityTerrify)) },
		{ UnitData.UnitType.Uthuk_Ravos, new UnitValues(6, 1, 1, 4, UnitData.UnitKeyword.Melee, typeof(UnitAbilitySweep), typeof(UnitAbilityConsume)) },
		{ UnitData.UnitType.Uthuk_BloodSister, new UnitValues(6, 1, 2, 4, kRanged, typeof(UnitAbilityRanged), typeof(UnitAbilityStinger)) },
		{ UnitData.UnitType.Uthuk_DoomBringer, new UnitValues(4, 1, 1, 4, kCreature, typeof(UnitAbilityDevour), typeof(UnitAbilityBurrow)) },
		{ UnitData.UnitType.Uthuk_Grotesque, new UnitValues(4, 1, 1, 4, kCreature, typeof(UnitAbilityLacerate)) },
		{ UnitData.UnitType.Bandit_Swordsman, new UnitValues(4, 1, 1, 3, kFoot, typeof(UnitAbilityBanditPoison), typeof(UnitAbilityBanditForest)) },
		{ UnitData.UnitType.Bandit_Crossbowman, new UnitValues(4, 1, 2, 3, kArcher, typeof(UnitAbilityRanged), typeof(UnitAbilityBanditForest)) },
		{ UnitData.UnitType.Bandit_King, new UnitValues(6, 1, 2, 4, kRanged, typeof(UnitAbilityRanged), typeof(UnitAbilityBanditForest)) },
		{ UnitData.UnitType.Daqan_Caravan, new UnitValues(4, 1, 0, 0, 0) { Npc = true } },
		{ UnitData.UnitType.Daqan_Livestock_Sheep, new UnitValues(1, 1, 0, 0, 0) { Npc = true } },
		{ UnitData.UnitType.Daqan_Livestock_Pig, new UnitValues(1, 1, 0, 0, 0) { Npc = true } },
	};

	/// <summary>An ability's text keys (as UnitData.GetAbilitiesForUnit names them) and level: Pursue 1,
	/// Immovable 1, Mobility 2 as there; a ranged unit's range.</summary>
	static void SetAbility(UnitAbilityBase ability, UnitData data)
	{
		string key = "Ability_" + ability.GetType().Name.Substring("UnitAbility".Length);
		typeof(UnitAbilityBase).GetField("Name", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(ability, key + "_Title");
		typeof(UnitAbilityBase).GetField("Description", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(ability, key + "_Description");
		if (ability is UnitAbilityPursue)
		{
			((UnitAbilityPursue)ability).PursuitLevel = 1;
		}
		else if (ability is UnitAbilityImmovable)
		{
			((UnitAbilityImmovable)ability).ImmovableLevel = 1;
		}
		else if (ability is UnitAbilityMobility)
		{
			((UnitAbilityMobility)ability).MobilityLevel = 2;
		}
		else if (ability is UnitAbilityRanged)
		{
			((UnitAbilityRanged)ability).RangeLevel = data.AttackRadius;
		}
	}

	/// <summary>What the editor set on a referenced component beyond the reference, where the code depends
	/// on it: a tween's start, the method its "On Finished" calls, and a networked object's id.</summary>
	static readonly Dictionary<string, Action<Component, Component>> s_settings = new Dictionary<string, Action<Component, Component>>
	{
		{ "TransitionController.TweenVisible", (owner, tween) =>
			{
				((TweenAlpha)tween).from = 0f;
				((TweenAlpha)tween).onFinished.Add(new EventDelegate(((TransitionController)owner).TweenDone));
			} },
		{ "HexBoard", (board, _) =>
			{
				// The board's three sections (left, middle, right): 4 hexes wide, HexBoard's example
				// and a third of the skirmish board's 12.
				board.GetComponent<HexBoardData>().SectionWidth = 4;
				// One highlight look per highlight type, as the board's list holds; the art is missing.
				foreach (HexBoard.HexHighlightType type in Enum.GetValues(typeof(HexBoard.HexHighlightType)))
				{
					((HexBoard)board).highlightColors.Add(new HexBoard.HexHighlightColor { type = type, color = Color.white,
						sprite = Resources.Load<Sprite>("HexBoard.highlightColors") });
				}
			} },
		{ "GameUILoreSlot.TextureLorePicture", (slot, texture) =>
			{
				// The slot's picture greys through its material's saturation; the art is missing.
				((UITexture)texture).material = new Material((Shader)null);
			} },
		{ "CreditsMenu", (credits, _) =>
			{
				// UI units a second: the credits' 6100 (CreditsMenu.kScrollPosEnd) in about a minute and a half.
				((CreditsMenu)credits).ScrollSpeed = 70f;
			} },
		{ "MenuDialog.TweenScale", (owner, tween) =>
			{
				((TweenScale)tween).from = Vector3.zero;
				((TweenScale)tween).onFinished.Add(new EventDelegate(((MenuDialog)owner).OnDialogDoneShrinking));
			} },
		// A scene's networked objects: the ids the editor gave them, the same in every copy of the game.
		{ "NetworkLobbyController", (lobby, _) => lobby.GetComponent<TNObject>().uid = 1 },
		{ "NetworkOnlineLobbyController", (lobby, _) => lobby.GetComponent<TNObject>().uid = 2 },
		{ "NetworkMessageController", (messages, _) => messages.GetComponent<TNObject>().uid = 3 },
		// The online lobby server's address: the setting.
		{ "TNTcpLobbyClient", (lobby, _) => ((TNTcpLobbyClient)lobby).remoteAddress = NetworkController.LobbyServerAddress },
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
		// The lore area: a slot per card of a full hand, and a card view per hand slot (with the card
		// drawn over the limit, to pick the discard).
		{ "GameUILoreArea.LoreAbilitySlots", LoreHand.MAX_CARDS_IN_HAND },
		{ "GameUILoreArea.MiniViews", LoreHand.MAX_CARDS_BEFORE_ATTACK },
		// The command browser's discard choice: a view per card a hand can hold (every card type but
		// INVALID and the three range markers).
		{ "GameUICommandBrowser.DiscardViews", Enum.GetValues(typeof(CommandCardType)).Length - 4 },
		// A unit's help page: a row per ability of the unit (UnitData.GetAbilitiesForUnit gives up to two).
		{ "HelpTemplateUnit.Abilities", 2 },
		// The store: a slot per item of its longest list (the tabletop games, MenuStore.OnTabletopClicked).
		{ "MenuStore.StoreItemSlots", 4 },
	};

	public static int Count(string key)
	{
		int count;
		return s_counts.TryGetValue(key, out count) ? count : 0;
	}

	/// <summary>What the game shows itself through its own Show method (a dialog, a card view, an effect of
	/// the lore hand) and nothing hides first: the editor left it hidden until the code shows it.</summary>
	static readonly Type[] s_hidden =
	{
		typeof(MenuDialog), typeof(WaitingDialogController), typeof(MenuCampaignWarningDialog),
		typeof(GameUIResultDialog), typeof(GameUIGoalDialog), typeof(GameUIPersonDialog), typeof(GameUIDialogError),
		typeof(GameUINewPlayerDialog), typeof(GameUIMenu), typeof(GameUIDarkeningLayer), typeof(GameUINotificationBase),
		typeof(GameUICombatResults), typeof(GameUIUnitInfoBase), typeof(GameUILoreDialog), typeof(GameUILoreMiniDialog),
		typeof(GameUILoreCancelFx), typeof(GameUILoreShield), typeof(IHelpTemplate), typeof(GameUICommandDiscardView),
	};

	public static bool StartsHidden(Type type)
	{
		return Array.Exists(s_hidden, hidden => hidden.IsAssignableFrom(type));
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
			if (path == kHexPath)
			{
				// The hex's tap target is a child (the board's clean-up strips the hex's other scripts).
				prefab.AddChild(root, "Tap", typeof(Interactable), typeof(Collider));
			}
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
