/*
 * Grants each activated unit of the current player two extra attack die symbols, a hit and a
 * morale result, until that player's turn ends. Playing the card locally, or the enemy play
 * sequence when it is not cancelled, runs CoroutineStartCard. That coroutine applies the
 * modifiers, moves the camera, plays sound and overlays, then hooks PlayerTurnEnd. At the first
 * turn end the handler unhooks itself and strips every modifier collected in _addedMods.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoreCardAssault : LoreCardBase, 
	ILoreTarget<IEnumerable<UnitController>>, ILorePredetermine, ILoreTargetMultipleUnits, IModifierSource
{
	private const string kFxKey = "Effect_Assault";

	public LoreCardAssault():base()
	{
		_typeID = LoreCardID.Daqan_Assault;
		_playType = LoreCardPlayType.Offensive;
		_phaseIcon = "PhaseCombat";
		this.Cost = 9;
	}

	public IEnumerable<UnitController> Target
	{
		get;
		set;
	}

	/// <summary>
	/// Each non-null unit gets two modifiers, both only when it attacks: a hit symbol at Damage
	/// timing and a morale symbol created with Invalid timing. Both are kept in _addedMods so
	/// RemoveAllLoreCardEffects can undo them later. A null collection does nothing.
	/// </summary>
	public void ApplyToTarget(IEnumerable<UnitController> targets)
	{
		if (targets == null)
		{
			return;
		}

		foreach (var t in targets)
		{
			if (t == null)
			{
				DebugBehaviour.Log("Lore Card did not receive unit target");
				continue;
			}

			ModifierCombatAddDieSymbol mod = ModifierCombatAddDieSymbol.Create(t, DieResult.Hit, 
			                                                                   ModifierCombatType.WhenAttacker, ModifierTiming.Damage, this);
			mod.EffectBG = EffectType.PipLoreBG;
			_addedMods.Add(mod);

			mod = ModifierCombatAddDieSymbol.Create(t, DieResult.Morale, 
			                                        ModifierCombatType.WhenAttacker, ModifierTiming.Invalid, this);
			mod.EffectBG = EffectType.PipLoreBG;
			_addedMods.Add(mod);
		}
	}

	public void RemoveFromTarget(IEnumerable<UnitController> targets)
	{
		RemoveAllLoreCardEffects();
	}

	public void Reset()
	{
		this.RemoveAllLoreCardEffects();
	}
	
	public override bool CanLoreCardBePlayed()
	{
		if (!base.CanLoreCardBePlayed())
		{
			return false;
		}

		// check for units that can activate
		PhaseAttack currentPhase = GameController.Instance.CurrentPhase as PhaseAttack;
		if (currentPhase == null)
		{
			return false;
		}
		
		// The card is playable only in an attack phase where at least one unit can still attack.
		if (currentPhase.FindUnitsThatCanAttack().Count <= 0)
		{
			return false;
		}

		return true;
	}
	
	public override bool PlayCardLocalPlayer()
	{
		if (!base.PlayCardLocalPlayer())
		{
			return false;
		}
		
		// start the visuals for this lore card
		PersistentGameObject.Instance.StartCoroutine(CoroutineStartCard());
		return true;
	}

	/// <summary>
	/// The blue effect plays on the attacker only during the Damage step, the same timing the hit
	/// modifier uses.
	/// </summary>
	public override IEnumerator CoroutineDisplayEffect(CombatResults combat)
	{
		if(combat.CurrentModifierTiming != ModifierTiming.Damage)
			yield break;	
		EffectFactory.Create(EffectType.LoreEffectBlue, combat.Attacker.transform.position);
	}
	
	protected IEnumerator CoroutineStartCard()
	{
		// The modifiers go on before the camera move and visuals, so they are in place even while
		// the animation is still running.
		HashSet<UnitController> allFriendlyUnits = GameController.Instance.CurrentPlayer.GetActivatedUnits();
		ApplyToTarget(allFriendlyUnits);
		
		yield return PersistentGameObject.Instance.StartCoroutine(CameraController.Instance.CoroutineAnimateToStartPosition(GameController.Instance.LocalPlayer));
		
		// play sound
		AudioController.Play(SoundHookID.LorePower_Daqan_Assault);
		
		// add visuals to all units
		if (allFriendlyUnits != null)
		{
			foreach (var unit in allFriendlyUnits)
			{
				// overlay FX
				EffectFactory.Create(EffectType.Assault, unit.transform.position);
				
				AddVisualsToTarget(unit);
			}
		}
		
		// register to remove the effect at the end of the turn
		GameController.Instance.PlayerTurnEnd += OnPlayerTurnEnd;
		CardComplete();
	}
	
	protected void OnPlayerTurnEnd(PlayerController endingPlayer)
	{
		GameController.Instance.PlayerTurnEnd -= OnPlayerTurnEnd;
		RemoveAllLoreCardEffects();
	}
	
	public override IEnumerator CoroutineEnemyLoreCardPlayed()
	{
		yield return PersistentGameObject.Instance.StartCoroutine(base.CoroutineEnemyLoreCardPlayed());
		if (_wasCancelled)
		{
			yield break;
		}
		PersistentGameObject.Instance.StartCoroutine(CoroutineStartCard());
	}
	
	#region IModifierSource
	string IModifierSource.IconSpriteName { get { return this.IconSpriteName; } }
	string IModifierSource.ModifierTitle { get { return this.ModifierTitle; } }
	string IModifierSource.ModifierDescription { get { return this.ModifierDescription; } }
	#endregion
}
