/*
 * Shows a mission reward's icon texture and quantity and hands the reward model to Selected when
 * clicked. The texture loaded in LoadReward is unloaded on destroy.
 */
using UnityEngine;

/// <summary>
/// Button representing a possible reward on the Campaign Unit Selection screen
/// </summary>
public class UIMissionReward : MonoBehaviour
{
    public UITexture TexRewardIcon;
    public UISprite SpriteQty;
    public UILabel LblRewardQty;
    public System.Action<MissionRewardBase> Selected = (a) => {};
    
    MissionRewardBase _rewardModel;

    void OnDestroy()
    {
        if (TexRewardIcon != null)
        {
            UITextureResourceWrapper.ResourceWrapperUnload(TexRewardIcon);
        }
    }
    
    
    public void LoadReward(MissionRewardBase toLoad)
    {
        _rewardModel = toLoad;
        
        UITextureResourceWrapper.ResourceWrapperLoad(TexRewardIcon, toLoad.IconResourcePath);
        
        // The quantity badge appears only for more than one, so Qty 1 hides it while the label
        // text is still set.
        SpriteQty.gameObject.SetActive(toLoad.Qty > 1);
        LblRewardQty.text = toLoad.Qty.ToString();
    }
    
    
    public void OnClicked()
    {
        Selected(_rewardModel);
    }
}
