/*
 * Shows one army unit's icon and quantity and reports clicks through OnUnitSelected, which starts
 * as an empty handler so a click with no subscribers does nothing.
 */
using UnityEngine;

/// <summary>
/// Button representing a player's army unit on the Campaign Standing Army screen
/// </summary>
public class UICampaignPurchaseUnit : MonoBehaviour
{
    public UISprite SpriteIcon;
    public UILabel LblQty;
    public UISprite SpriteSelected;
    public System.Action<UICampaignPurchaseUnit> OnUnitSelected = (a) => {};
    
    PlayerArmyUnit _model;

    public PlayerArmyUnit Model
    {
        get { return _model; }
    }
    
    public void LoadPlayerArmyUnit(PlayerArmyUnit unitToLoad)
    {
        _model = unitToLoad;
        // Sprite names drop the "Daqan_" prefix, so a resource named "Daqan_Roc" would give sprite
        // "Roc".
        SpriteIcon.spriteName = UnitData.GetResourceForUnitType(unitToLoad.Type).Replace("Daqan_", string.Empty);
        LblQty.text = unitToLoad.Qty.ToString();
    }
    
    
    public void SetSelected(bool selected)
    {
        SpriteSelected.gameObject.SetActive(selected);
    }
    

    public void OnClick()
    {
        OnUnitSelected(this);
    }
}
