using UnityEngine;

/// <summary>
/// Icon representing a victory reward on the Campaign Battle Report screen
/// </summary>
public class UICampaignUnitReward : MonoBehaviour
{
    public UISprite SpriteUnit;
    public UILabel LblRewardQty;
    
    
    public void LoadReward(MissionRewardBase toLoad)
    {
        MissionRewardUnitQty rewardModel = toLoad as MissionRewardUnitQty;

        // Only unit-quantity rewards are shown; other reward types leave the icon unchanged.
        if (rewardModel == null)
        {
            return;
        }

        SpriteUnit.spriteName = rewardModel.UnitRewardType.ToString();
        // A quantity of 1 shows no number.
        LblRewardQty.text = (rewardModel.Qty > 1) ? rewardModel.Qty.ToString() : string.Empty;
    }
}
