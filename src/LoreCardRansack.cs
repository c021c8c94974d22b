using System.Collections;
using UnityEngine;

/// <summary>
/// Offensive card: the caster's units ransack the buildings they hold. The caster gains 2 Lore
/// for each of its units standing on a building hex.
/// </summary>
public class LoreCardRansack : LoreCardBase, ILoreAdhoc, ILoreTargetPlayer, ILoreTarget<PlayerController>
{
	/// <summary>
	/// Lore gained per building held.
	/// </summary>
	private const int kLorePerBuilding = 2;

	/// <summary>
	/// Lore actually granted by the last play, so a revert takes back exactly that.
	/// </summary>
	private int _loreGained;

	public LoreCardRansack()
	{
		_typeID = LoreCardID.Bandits_Ransack;
		_playType = LoreCardPlayType.Offensive;
		_phaseIcon = "PhaseCombat";
		Cost = 0;
	}

	#region ILoreTargetPlayer

	public PlayerController Target { get; set; }

	/// <summary>
	/// Valid for a player holding at least one building with a living unit.
	/// </summary>
	public bool IsPlayerTargetValid(PlayerController target)
	{
		return CountHeldBuildings(target) > 0;
	}

	public void ApplyToTarget(PlayerController target)
	{
		if (target == null)
		{
			return;
		}

		Target = target;
		StartCard();
	}

	public void RemoveFromTarget(PlayerController target)
	{
		if (target == null)
		{
			return;
		}

		// Clamped at zero in case the caster has spent Lore since.
		target.Data.LoreCount = Mathf.Max(target.Data.LoreCount - _loreGained, 0);
		_loreGained = 0;
	}

	public void Reset()
	{
		Target = null;
	}

	#endregion

	#region ILoreAdhoc

	public float CalculateBestScore()
	{
		PlayerController player = GameController.Instance.CurrentPlayer;
		if (!IsPlayerTargetValid(player))
		{
			return 0f;
		}

		Target = player;
		// Scores the Lore it would bring.
		return CountHeldBuildings(player) * kLorePerBuilding;
	}

	#endregion

	#region LoreCardBase Overrides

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

		// Mobility and Attack Phase only
		return (GameController.Instance.CurrentPhase is PhaseAttack) ||
			   (GameController.Instance.CurrentPhase is PhaseMobility);
	}

	public override bool PlayCardLocalPlayer()
	{
		if (!base.PlayCardLocalPlayer())
		{
			return false;
		}

		Target = GameController.Instance.CurrentPlayer;
		StartCard();

		return true;
	}

	public override IEnumerator CoroutineEnemyLoreCardPlayed()
	{
		yield return PersistentGameObject.Instance.StartCoroutine(base.CoroutineEnemyLoreCardPlayed());
		// Cancelled by overrides
		if (_wasCancelled)
		{
			yield break;
		}

		Target = GameController.Instance.CurrentPlayer;
		StartCard();
	}

	#endregion

	private void StartCard()
	{
		PlayerController player = Target;

		AudioController.Play(SoundHookID.LorePower_Daqan_Plunder);

		_loreGained = CountHeldBuildings(player) * kLorePerBuilding;
		player.Data.LoreCount += _loreGained;
		GameUIManager.Instance.ShowLoreQtyChange(player);

		// The enemy's count is updated without an effect; the caster sees the ransack effect on
		// their own lore label.
		if (player.IsEnemyToLocalPlayer)
		{
			GameUIManager.Instance.EnemyArea.SetLoreQty(player.Data.LoreCount);
		}
		else
		{
			EffectBase ransackFx = EffectFactory.Create(EffectType.Plunder, GameUIManager.Instance.LoreArea.LblLoreQty.transform.position);
			if (ransackFx != null)
			{
				RenderQueueModifier effectModifier = ransackFx.gameObject.GetComponent<RenderQueueModifier>();
				effectModifier.Target = GameUIManager.Instance.LoreArea.LblLoreQty;
			}

			GameUIManager.Instance.LoreArea.SetLoreQty(player.Data.LoreCount);
		}

		CardComplete(null);
	}

	/// <summary>
	/// Number of building hexes on which one of the player's living units stands.
	/// </summary>
	private static int CountHeldBuildings(PlayerController player)
	{
		if (player == null)
		{
			return 0;
		}

		HexController[] allHexes = HexBoard.GetAllHexes();
		if (allHexes == null)
		{
			return 0;
		}

		int heldBuildings = 0;
		foreach (HexController hex in allHexes)
		{
			if (hex == null || hex.Data.IsEmpty || !FENVIBEXTools.HasComponent<TerrainBuilding>(hex))
			{
				continue;
			}

			UnitController unit = hex.Data.CurrentUnit;
			if (unit.UnitData.PlayerID == player.Data.ID && !unit.UnitData.IsDead)
			{
				++heldBuildings;
			}
		}
		return heldBuildings;
	}
}
