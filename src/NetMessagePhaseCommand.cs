/*
 * Replays the remote command phase. It finds the played card in the current player's hand by type,
 * then activates and orders each listed unit. For each unit it also removes the paired status
 * effects, charging their lore cost. Finally it shows the card, stores it as PlayedCommandCard and
 * flags PhaseCommand done. Unit IDs and status entries are paired by array index.
 */
using UnityEngine;
using System.Collections;

public class NetMessagePhaseCommand : NetMessageBase
{
    public CommandCardType _ccPlayed;
    public uint[] _unitIDsActivated;
    public ModifierStatusBase.StatusEffectTypes[] _statusesRemoved;

    public NetMessagePhaseCommand() : base() {}

    public NetMessagePhaseCommand(CommandCardType playedCard, uint[] activatedUnits, 
    ModifierStatusBase.StatusEffectTypes[] removedStatus)
    {
        _ccPlayed = playedCard;
        _unitIDsActivated = activatedUnits;
        _statusesRemoved = removedStatus;
    }

    public override IEnumerator CoroutineExecute()
    {
        PlayerController curPlayer = GameController.Instance.CurrentPlayer;

	    GameUIManager gameUI = GameUIManager.Instance;

        CommandCardBase pickedCommandCard = curPlayer.GetCommandCardHand().Find(cc => cc.TypeID == _ccPlayed);
        if (pickedCommandCard == null)
        {
            ConsoleNGUI.Log("NetMessagePhaseCommand - Unable to locate command card for player: "+curPlayer+" CCType: "+_ccPlayed);
            yield break;
        }

        int costToSubtract = 0;
        // Null arrays count as empty, so a message with no units still shows the card and ends the
        // phase.
        int unitCount = _unitIDsActivated != null ? _unitIDsActivated.Length : 0;
        int statusCount = _statusesRemoved != null ? _statusesRemoved.Length : 0;
        for (int i = 0; i < unitCount; i++)
        {
            UnitController foundUnit = UnitManager.FindUnitWithID(_unitIDsActivated[i]);
            if (foundUnit == null)
            {
                ConsoleNGUI.Log("NetMessagePhaseCommand - Unable to find unit with ID: "+_unitIDsActivated[i]);
                // A missing unit also skips the status entry at the same index.
                continue;
            }

			foundUnit.ActivateUnit();
            pickedCommandCard.IssueOrder(foundUnit);

			// Status entries beyond the unit count are ignored, and a zero entry means nothing to
			// remove. For example, three units with two entries: the third unit gets no removal.
			if (i < statusCount && _statusesRemoved[i] != 0) //if this value has at least one status in it
			{
				ConsoleNGUI.Log("Removing Status Effects: "+(int)_statusesRemoved[i]);
                costToSubtract = 0;

                EffectFactory.Create(EffectType.RemoveStatus, foundUnit.transform.position);
                // RemoveStatusMod returns the lore cost through costToSubtract. That cost is taken
                // from the player's lore count and then shown in the UI.
                ModifierStatusBase.RemoveStatusMod(foundUnit, _statusesRemoved[i], out costToSubtract);
                curPlayer.Data.LoreCount -= costToSubtract;
                gameUI.SetLoreQtyForPlayer(curPlayer);
			}
        }
        
        gameUI.NotificationArea.CommandNotification.ShowCard(pickedCommandCard, curPlayer.Data.Faction);
        GameController.Instance.PlayedCommandCard = pickedCommandCard;
        yield return PersistentGameObject.Instance.StartCoroutine(CoroutineFirePhaseDone<PhaseCommand>());
    }
}
