/*
 * Shows a stat value as text and toggles the up and down arrow sprites to mark it as buffed or
 * debuffed.
 */
using UnityEngine;

public class GameUIUnitInfoStat : MonoBehaviour {

    public UILabel LblQty;
    public UISprite SpriteArrowUp;
    public UISprite SpriteArrowDown;

    public void LoadStat(int curVal, bool buffUp, bool buffDown){
        LblQty.text = curVal.ToString();
        SpriteArrowUp.gameObject.SetActive(buffUp);
        SpriteArrowDown.gameObject.SetActive(buffDown);
    }
}
