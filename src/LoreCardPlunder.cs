/*
 * Adds three lore to the current player when the next player has a casualty recorded for the
 * current turn. Local play, enemy play and ApplyToTarget all end in StartCard. StartCard raises
 * the count, refreshes the matching UI and completes the card. RemoveFromTarget takes three back,
 * floored at zero.
 */
using UnityEngine;
using System.Collections;

public class LoreCardPlunder : LoreCardBase, ILoreAdhoc, ILoreTargetPlayer, ILoreTarget<PlayerController>
{
	public LoreCardPlunder():base()
	{
		_typeID = LoreCardID.Daqan_Plunder;
		_playType = LoreCardPlayType.Offensive;
		_phaseIcon = "PhaseCombat";
		this.Cost = 0;
	}

	#region ILoreTargetPlayer
	public PlayerController Target
	{
		get;
		set;
	}
	#endregion

	#region ILoreTargetPlayer
	public bool IsPlayerTargetValid(PlayerController target)
	{
		// Validity depends only on target being non-null and on the next player having a casualty
		// this turn. Which player the target is does not matter.
		return target != null 
				&& GameController.Instance.GetNextPlayer().PlayerHasCasualtyForTurnNumber(GameController.Instance.TurnCount);
	}
	#endregion
	
	#region ILoreTargetPlayer
	public void ApplyToTarget(PlayerController target)
	{
		if (target == null)
		{
			return;
		}

		// StartCard credits CurrentPlayer, not the target passed in.
		StartCard();
	}
	#endregion

	#region ILoreTargetPlayer
	public void RemoveFromTarget(PlayerController target)
	{
		target.Data.LoreCount -= 3;
		// Example: a count of 2 drops to -1 and is clamped to 0.
		target.Data.LoreCount = Mathf.Max(target.Data.LoreCount, 0);
	}
	#endregion

	#region ILoreTargetPlayer
	public void Reset()
	{
		this.Target = null;
	}
	#endregion

	#region ILoreAdhoc
	public float CalculateBestScore ()
	{
		// The AI gets a fixed score of 10 when the card is playable and 0 otherwise.
		return IsPlayerTargetValid(GameController.Instance.CurrentPlayer) ? 10 : 0;
	}
	#endregion
	
	public override bool CanLoreCardBePlayed()
	{
		if (!base.CanLoreCardBePlayed())
		{
			return false;
		}

		if (!IsPlayerTargetValid(GameController.Instance.CurrentPlayer))
		{
			return false;
		}
		
		if (!(GameController.Instance.CurrentPhase is PhaseAttack) 
		    && !(GameController.Instance.CurrentPhase is PhaseMobility)
		    && !(GameController.Instance.CurrentPhase is PhaseTutorial))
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
		StartCard();

		return true;
	}

	protected void StartCard()
	{
		// play sound
		AudioController.Play(SoundHookID.LorePower_Daqan_Plunder);

		// play effect
		GameController.Instance.CurrentPlayer.Data.LoreCount += 3;
		GameUIManager.Instance.ShowLoreQtyChange(GameController.Instance.CurrentPlayer);

		// An enemy's gain only updates the enemy counter. The local player also gets the plunder
		// effect on the lore label.
		if (GameController.Instance.CurrentPlayer.IsEnemyToLocalPlayer)
		{
			GameUIManager.Instance.EnemyArea.SetLoreQty(GameController.Instance.CurrentPlayer.Data.LoreCount);
		}
		else
		{
			EffectBase plunderFx = EffectFactory.Create(EffectType.Plunder, GameUIManager.Instance.LoreArea.LblLoreQty.transform.position);
			RenderQueueModifier effectModifier = plunderFx.gameObject.GetComponent<RenderQueueModifier>();
			// The render queue modifier is pointed at the lore label, and the effect is rotated
			// -90 degrees around X.
			effectModifier.Target = GameUIManager.Instance.LoreArea.LblLoreQty;
			
			Vector3 eulerAngles = new Vector3(-90.0f, 0.0f, 0.0f);
			plunderFx.transform.eulerAngles = eulerAngles;

			GameUIManager.Instance.LoreArea.SetLoreQty(GameController.Instance.CurrentPlayer.Data.LoreCount);
		}
		CardComplete();
	}
	
	public override System.Collections.IEnumerator CoroutineEnemyLoreCardPlayed()
	{
		yield return PersistentGameObject.Instance.StartCoroutine(base.CoroutineEnemyLoreCardPlayed());
		if (_wasCancelled)
		{
			yield break;
		}
		StartCard();
	}
}
