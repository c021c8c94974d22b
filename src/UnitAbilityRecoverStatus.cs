using UnityEngine;

public class UnitAbilityRecoverStatus : UnitAbilityBase
{
	public override string IconSpriteName { get { return "icon_Resilient"; } }

	protected override void Initialize()
	{
		base.Initialize();

		// register on player turn begin rather than start turn because the stun status is removed during player turn begin
		// and start turn is before player turn begin.
		GameController.Instance.PlayerTurnBegin += OnPlayerTurnBegin;
	}

	protected override void Shutdown()
	{
		base.Shutdown();

		if(GameController.Instance != null)
		{
			GameController.Instance.PlayerTurnBegin -= OnPlayerTurnBegin;
		}
	}

	private void OnPlayerTurnBegin(PlayerController player)
	{
		// Only the owner's turn counts; any other player's turn begin is ignored.
		PlayerController playerController = GameController.Instance.GetPlayerForID(_unit.UnitData.PlayerID);
		if(playerController == null || playerController.Data.ID != player.Data.ID)
		{
			return;
		}

		// remove status effects from the unit and create an effect for our unit if unit had a status effect.
		ModifierStatusBase[] statuses = _unit.GetComponents<ModifierStatusBase>();
		// The effect is shown only if at least one status was present; with no statuses nothing is
		// displayed.
		bool hasStatus = false;
		foreach(ModifierStatusBase status in statuses)
		{
			status.RemoveStatusEffect();
			hasStatus = true;
		}

		if(hasStatus)
		{
			EffectFactory.Create(EffectType.RemoveStatus, _unit.transform.position, GameController.Instance.GetPlayerForID(_unit.UnitData.PlayerID).Data.Faction);
		}
	}
}
