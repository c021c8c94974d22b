using System;
using System.Collections.Generic;
using UnityEngine;

// (Abysmal)
// Uthuk Y'llan ability
public class UnitAbilityCraving : UnitAbilityBase
{
    /// <summary>
    /// Cached so ModifierDestroyed can tell when this ability's own modifier goes away and unhook
    /// the move event.
    /// </summary>
    private ModifierCraving _ourMod = null;

    public override string IconSpriteName { get { return "icon_Craving"; } }

    protected override void Initialize()
    {
        base.Initialize();

        _ourMod = ModifierCraving.Create(_unit, this);
        AddModifier(_ourMod);
        
        // Hook the event
        _unit.UnitHasMoved += CravingUnitMoved;
    }


    public override void ModifierDestroyed(ModifierBase removedMod)
    {
        // Only the Craving modifier unhooks the handler; other modifiers being destroyed leave the
        // subscription in place.
        if((_ourMod != null) && (_ourMod == removedMod))
        {
            _unit.UnitHasMoved -= CravingUnitMoved;
        }
    }

    private void CravingUnitMoved(UnitController movedUnit)
    {
        // Moves outside the move phase, such as retreats, never trigger the Craving feedback.
        if(!(GameController.Instance.CurrentPhase is PhaseMove))
        {
            return;
        }

        HexController unitCurrentHex = movedUnit.CurrentHex;

        // Get all hexes the unit can travel to (manually, instead of BFS, including flying)
        HashSet<HexController> neighbors = HexBoard.GetNeighborHexes(movedUnit.TurnStartHex,
                                                                    _unit.GetMovementValue(),
                                                                    (hex => (hex!=null) && _unit.CanOccupy(hex)));
        // Reachability is measured from the turn start hex with this unit's movement value, so the
        // effect plays only when the unit ends up outside that range.
        if(neighbors.Contains(unitCurrentHex))
        {
            // The unit will be back at its start hex, the ability should do nothing
            return;
        }

        AudioController.Play(SoundHookID.Ability_Craving);


        // Show the effect at the hero with visible feedback
        EffectBase spawnedCraving = EffectFactory.Create(EffectType.Craving,
                                                         movedUnit.TurnStartHex.transform.position,
                                                         Faction.Uthuk);
        // Parented to the moved unit so the effect follows it instead of staying at the start hex.
        spawnedCraving.transform.parent = movedUnit.transform;

    }
}
