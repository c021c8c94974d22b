using System.Collections;
using UnityEngine;

/// <summary>
/// Ability will add a +1 <see cref="ModifierCombatLoreAbility"/> so it'll apply its lore ability
/// any units that is attacking that unit with this ability added and possesses the <see cref="UAD.UnitAbilitiesFlagsData"/>
/// data.
/// </summary>
public class UnitAbilityCatalyst : UnitAbilityBase
{
  public override string IconSpriteName { get { return "icon_Catalyst"; } }

  public override bool WillHaveCombatEffect(CombatResults combat)
  {
    // Catalyst doesn't work on your own units ;)
    if (combat == null || combat.Attacker == null || _unit == null)
      return false;
    int currentPlayerId = GameController.Instance.CurrentPlayer.Data.ID;
    // When this unit is the attacker, Catalyst works only on its owner's turn.
    if (combat.Attacker == _unit && currentPlayerId != _unit.UnitData.PlayerID)
      return false; // All conditions must be true in this gauntlet of checks.
    // Must be a ranged attack, in order for Catalyst to work.
    if (!_unit.UnitData.IsRanged || FENVIBEXTools.HasComponent<ModifierStatusPoisoned>(combat.Defender))
      return false;
    return combat.GetDieFaceCount(DieResult.Lore) > 0;
  }

  public override IEnumerator CoroutineDisplayEffect(CombatResults combat)
  {
    var player = GameController.Instance.GetPlayerForID(_unit.UnitData.PlayerID);
    switch (player.Data.Faction)
    {
      case Faction.Daqan:
        EffectFactory.Create(EffectType.CatalystDaqan, combat.Attacker.transform.position, Faction.Daqan);
        AudioController.Play(SoundHookID.Ability_Catalyst_Daqan);
        break;
      case Faction.Uthuk:
        EffectFactory.Create(EffectType.CatalystUthuk, combat.Attacker.transform.position, Faction.Uthuk);
        AudioController.Play(SoundHookID.Ability_Catalyst_Uthuk);
        break;
      case Faction.Bandit:
        // The Bandit faction uses the Daqan visuals and sound.
        EffectFactory.Create(EffectType.CatalystDaqan, combat.Attacker.transform.position, Faction.Daqan);
        AudioController.Play(SoundHookID.Ability_Catalyst_Daqan);
        break;
    }

    yield return new WaitForSeconds(1f);

    // Typically, this lore processing is done in the combat sequences
    var loreResults = combat.GetDiceWithFace(DieResult.Lore);
    GameUIManager.Instance.CombatArea.SpawnOneshotEffectOnPip(loreResults, EffectType.PipLoreGain);
    // Each lore face gives 2 lore, so 3 lore faces add 6.
    player.Data.LoreCount += (loreResults.Count * 2);
    GameUIManager.Instance.ShowLoreQtyChange(player);
    yield return new WaitForSeconds(1f);
  }

  protected override void Initialize()
  {
    base.Initialize();
    AddNewModifier();
  }

  private void AddNewModifier()
  {
    // The Catalyst ability is a bit hacky, it artificially grants +1 lore when another player's character uses lore against this one
    // which will increase the amount of bonus lore they get.  For this to work properly they each must have the ability to get their extrac lore.
    ModifierCombatLoreAbility mod = ModifierCombatLoreAbility.Create(_unit, ModifierTiming.PreLore, ModifierCombatType.WhenAttacker, this);
    AddModifier(mod);
  }

}
