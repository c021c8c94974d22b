/*
 * Fills the unit info dialog for a unit type. It loads the large icon texture and name, reads
 * move, attack and HP from the UnitData on the unit's prefab, and lays out ability sections from a
 * flat list of title and description pairs. The texture is released through the resource wrapper
 * when the object is destroyed.
 */
using UnityEngine;

public class UICampaignUnitInfo : UICampaignDialogBase
{
    public UITexture TexUnitBig;
    public UILabel LabelUnitName, LabelAttackValue, LabelMovementValue, LabelHPValue, LabelStory;
    public UITable TableAbilityLayout;
    public UITextSection[] Abilities;

    
    void OnDestroy()
    {
        if (TexUnitBig != null)
        {
            UITextureResourceWrapper.ResourceWrapperUnload(TexUnitBig);
        }
    }
    
    
    public void Show(UnitData.UnitType typeID)
    {
        Show();
        
        UITextureResourceWrapper.ResourceWrapperLoad(TexUnitBig, UnitData.GetCircleIconResourceForUnitType(typeID));
        
        LabelUnitName.text = UnitData.GetLocalizedName(typeID);

        GameObject go = Resources.Load<GameObject>(UnitController.GetUnitPrefabResourcePath(typeID));
        UnitData unitData = go.GetComponent<UnitData>();

        LabelMovementValue.text = unitData.MoveRadius.ToString();
        LabelAttackValue.text = unitData.CombatValue.ToString();
        LabelHPValue.text = unitData.MaxHP.ToString();

        string[] abilities = UnitData.GetAbilitiesForUnit(typeID);
        // Entries alternate title and description, so an odd length leaves every section in its
        // previous state.
        if (abilities.Length % 2 != 0)
        {
            DebugBehaviour.Log("Campaign Show Unit Detail - Unit abilities array is not even: " + abilities.Length);
        }
        else
        {
            for (int i = 0; i < Abilities.Length; i++)
            {
                // Section i takes entries 2i and 2i+1. Six entries fill sections 0 to 2 and hide
                // the rest.
                if ((i * 2) >= abilities.Length)
                {
                    Abilities[i].gameObject.SetActive(false);
                }
                else
                {
                    Abilities[i].gameObject.SetActive(true);
                    Abilities[i].LoadText(abilities[i * 2], abilities[i * 2 + 1]);
                }

            }
        }

        // Repositions after sections are toggled so hidden ones leave no gap.
        TableAbilityLayout.Reposition();
    }
}
