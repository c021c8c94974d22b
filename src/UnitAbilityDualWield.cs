using System.Collections;
using UnityEngine;

// Warrior Ability
public class UnitAbilityDualWield : UnitAbilityMultiAttack
{
    public override string IconSpriteName
    {
        get { return "icon_DualWield"; }
    }

    public override IEnumerator CoroutineDisplayEffect(CombatResults combat)
    {
        // Second pass, reached only through the dummy PreRoll modifier created for AI turns below.
        if(combat.CurrentModifierTiming == ModifierTiming.PreRoll)
        {
            PersistentGameObject.Instance.StartCoroutine(CoroutineShowEffect(combat.Attacker));

            // Wait a moment before giving the second attack otherwise the second attack die will be rolled before icons show up completely
            yield return new WaitForSeconds(1.00f);

            // The AI might skip these events, wait a moment and destroy the temp modifier
            Destroy(_modAIDisplayTiming);
            _modAIDisplayTiming = null;
            yield break;
        }

        if(!IsUnitValid() || (_modMultiAttack == null) || _modMultiAttack.DeltaAttacks <= 0)
        {
            yield break;
        }

        AudioController.Play(SoundHookID.Ability_DualWield);

        // For AI turns the visual is delayed to PreRoll so it shows when the roll is actually
        // watched.
        if(GameController.Instance.CurrentPlayer.IsAI)
        {
            // Hook into preroll to show valid hexes. This will be destroyed after preroll or defender die roll/ability automatically
            _modAIDisplayTiming = ModifierCombatDummy.Create(combat.Attacker, ModifierTiming.PreRoll,
                                                             ModifierCombatType.WhenAttacker, this);

        }
        else
        {
            PersistentGameObject.Instance.StartCoroutine(CoroutineShowEffect(combat.Attacker));

            // Wait a moment before giving the second attack otherwise the second attack die will be rolled before icons show up completely
            yield return new WaitForSeconds(1.00f);
        }

        // Spends the extra attack and frees the shared flag for other multi-attack abilities.
        _modMultiAttack.DeltaAttacks = 0;
        ModifierCombatMultiAttack.ModifierUsed = false;
    }
}
