/*
 * Shows the player's army after a mission, filling one slot per unit and hiding the spare slots.
 * Selecting a slot opens the unit info dialog, deactivates this screen once that dialog stops
 * animating, and reactivates it as the dialog starts hiding.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UICampaignPlayerArmy : UICampaignDialogBase
{
    public UILabel LblTitle, LblPrevMission;
    public UICampaignArmyUnit[] armySlots;
    public UICampaignUnitInfo UnitInfoDialog;

    
    public override void Start()
    {
        foreach (UICampaignArmyUnit button in armySlots)
        {
            button.Selected += OnUnitArmyTypeSelected;
        }

        base.Start();
    }
    
    
    public void ShowArmy(string prevMissionTitle, string prevMissionDescription, List<PlayerArmyUnit> army)
    {
        Show();
        
        LblTitle.text = prevMissionTitle;
        LblPrevMission.text = prevMissionDescription;
        
        for (int i = 0; i < armySlots.Length; i++)
        {
            // Slots past the army's size are hidden, so 5 slots and 3 units leave slots 3 and 4
            // inactive; units past the slot count are not shown.
            if (i >= army.Count)
            {
                armySlots[i].gameObject.SetActive(false);
            }
            else
            {
                armySlots[i].gameObject.SetActive(true);
                armySlots[i].LoadUnit(army[i]);
            }
        }
    }
    
    
    void OnUnitArmyTypeSelected(UICampaignArmyUnit unit)
    {
        DebugBehaviour.Log("OnUnitArmyTypeSelected: " + unit.Model.Type);
        
        // Show the unit's stats
        UnitInfoDialog.Show(unit.Model.Type);
        // Subscribed on each selection and removed in OnUnitInfoHiding, so each opened dialog
        // holds exactly one handler.
        UnitInfoDialog.WillHide += OnUnitInfoHiding;
        
        StartCoroutine(CoroutineWaitForInfoDialogThenDisable());
    }
    
    
    // Wait for the unit info dialog to be fully showing, then disable this
    IEnumerator CoroutineWaitForInfoDialogThenDisable()
    {
        // Skipping a frame gives the dialog's show a frame to start before IsAnimating is polled.
        yield return null;
        while (UnitInfoDialog.IsAnimating)
        {
            yield return null;
        }
        gameObject.SetActive(false);
    }
    
    
    void OnUnitInfoHiding()
    {
        UnitInfoDialog.WillHide -= OnUnitInfoHiding;
        
        gameObject.SetActive(true);
        // Cancels a pending disable if the dialog begins hiding before it finished showing;
        // otherwise the coroutine could deactivate the screen just reshown.
        StopAllCoroutines();
    }
}
