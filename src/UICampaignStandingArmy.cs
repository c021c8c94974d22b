/*
 * Keeps a pool of deploy-unit views matched to the player's army in a grid and places the unit
 * info dialog over the selected unit, clamped inside the screen edges. LoadStandingArmy resizes
 * the pool, refreshes every view and then deactivates the panel. Show reactivates it, plays the
 * slide-in tweens and selects the first view. A tap away closes the info dialog first and hides
 * the panel only on a later tap. Hide deactivates the panel once the top and bottom tweens stop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Container of all of the player's army units
/// </summary>
public class UICampaignStandingArmy : MonoBehaviour
{
    public TweenPosition TweenBottom;
    public TweenPosition TweenTop;
    public TweenAlpha TweenDarkening;
    public UnityEngine.GameObject PrefabArmyUnit;
    public GameUIUnitInfoDeployment DialogUnitInfo;
    public UIGrid LayoutArmy;
    
    List<GameUIDeployUnit> _armyViews = new List<GameUIDeployUnit>();
    /// <summary>
    /// A value of -1 marks the clamp bounds as not yet computed.
    /// </summary>
    float minDialogX = -1f;
    float maxDialogX = -1f;
    
    void Awake()
    {
        DetermineMinMaxDialogPos();
    }
    
    
    public void LoadStandingArmy(List<PlayerArmyUnit> playerArmy)
    {
        // Active while the views are rebuilt and repositioned, then deactivated at the end so the
        // panel stays hidden until Show.
        gameObject.SetActive(true);

        // A negative diff means too few views: 4 views and 6 units gives -2, so two prefab
        // instances are added.
        int diff = _armyViews.Count - playerArmy.Count;
        if (diff < 0)
        {
            for (int i = 0; i < -diff; i++)
            {
                GameObject instance = NGUITools.AddChild(LayoutArmy.gameObject, PrefabArmyUnit);
                GameUIDeployUnit unit = instance.GetComponent<GameUIDeployUnit>();
                if (unit != null)
                {
                    // Removing before adding leaves a single subscription per view.
                    unit.Clicked -= OnUnitClicked;
                    unit.Clicked += OnUnitClicked;
                    _armyViews.Add(unit);
                }
            }
        }
        else if (diff > 0)
        {
            for (int i = 0; i < diff; i++)
            {
                // Surplus views come off the front of the pool. DestroyImmediate removes them
                // before Reposition runs, which a deferred Destroy would not.
                GameUIDeployUnit deleting = _armyViews[0];
                deleting.Clicked -= OnUnitClicked;
                DestroyImmediate(deleting.gameObject);
                _armyViews.RemoveAt(0);
            }
        }

        GameUIDeployUnit armyView = null;
        PlayerArmyUnit armyModel = null;
        for (int i = 0; i < playerArmy.Count; i++)
        {
            armyView = _armyViews[i];
            armyModel = playerArmy[i];
            armyView.LoadUnit(armyModel, true);
            // Clears any selection left from an earlier load.
            armyView.SetSelected(false);
        }

        LayoutArmy.Reposition();

        gameObject.SetActive(false);
    }
    
    
    public void OnTapAwayClicked()
    {
        if (DialogUnitInfo.Visible)
        {
            // First close the unit info dialog
            DialogUnitInfo.Hide();
            AudioController.Play(SoundHookID.UI_PaperSlideOut);

            // Deselect all of the tabs
            for (int i = 0; i < _armyViews.Count; i++)
            {
                _armyViews[i].SetSelected(false);
            }
        }
        else
            Hide();
    }
    
    
    public void Show()
    {
        gameObject.SetActive(true);
        
        TweenDarkening.PlayForward();
        TweenTop.PlayForward();
        TweenBottom.PlayForward();
        
        // Requires at least one army unit, because an empty pool has no view at index 0.
        OnUnitClicked(_armyViews[0]);
    }
    
    
    public void Hide()
    {
        AudioController.Play(SoundHookID.UI_MenuSlideOut);
        
        TweenDarkening.PlayReverse();
        TweenTop.PlayReverse();
        TweenBottom.PlayReverse();
        
        if (DialogUnitInfo.Visible)
        {
            DialogUnitInfo.Hide();
        }

        // The panel is deactivated only after its tweens finish, so the slide-out stays visible.
        StartCoroutine(CoroutineWaitForTweensThenDisable());
    }
    
    
    public void OnUnitClicked(GameUIDeployUnit unitUI)
    {
        AudioController.Play(SoundHookID.UI_Button);
        
        // Fill the bottom dialog with this unit's info
        GameObject unitPrefab = Resources.Load<GameObject>(string.Format("Prefabs/Units/Unit_{0}", UnitData.GetResourceForUnitType(unitUI.Model.Type)));
        // The prefab path comes from the unit's resource name, so resource "X" loads
        // "Prefabs/Units/Unit_X". Its UnitController supplies the dialog's data.
        ShowUnitInfoDialogForUnit(unitPrefab.GetComponent<UnitController>());
        
        // Show this unit as selected
        for (int i = 0; i < _armyViews.Count; i++)
        {
            // Only the clicked view stays selected.
            _armyViews[i].SetSelected(unitUI == _armyViews[i]);
        }
    }


    // NOTE: This is similar to the same function in GameUIUnitDeploy, although the dialog is moved in the X axis instead
    public void ShowUnitInfoDialogForUnit(UnitController unit)
    {
        // Determine X position of unit
        Vector3 tempUnitDialogPosition = DialogUnitInfo.transform.localPosition;
        // If several views share the type, the last match sets x. If none match, the dialog keeps
        // its current x.
        foreach (GameUIDeployUnit deployUnit in _armyViews)
        {
            if (deployUnit.Model.Type == unit.UnitData.UnitID)
            {
                // Converts the view's world position into the dialog parent's space, so x is
                // comparable with the dialog's localPosition.
                tempUnitDialogPosition.x = DialogUnitInfo.transform.parent.InverseTransformPoint(deployUnit.transform.position).x;
                tempUnitDialogPosition.x = Mathf.Min(tempUnitDialogPosition.x, maxDialogX);
                // With bounds -490 and 490, an x of 520 becomes 490 and -600 becomes -490.
                tempUnitDialogPosition.x = Mathf.Max(tempUnitDialogPosition.x, minDialogX);
            }
        }

        DialogUnitInfo.transform.localPosition = tempUnitDialogPosition;
        DialogUnitInfo.ShowUnit(unit);
    }

    
    IEnumerator CoroutineWaitForTweensThenDisable()
    {
        // NGUI tweens disable themselves when finished, so enabled stays true while either one is
        // still playing.
        while (TweenTop.enabled || TweenBottom.enabled)
        {
            yield return null;
        }
        
        gameObject.SetActive(false);
    }
    
    
    void DetermineMinMaxDialogPos()
    {
        if (minDialogX < 0f || maxDialogX < 0f)
        {
            Vector3 min = UICamera.mainCamera.ViewportToWorldPoint(Vector3.zero);
            Vector3 max = UICamera.mainCamera.ViewportToWorldPoint(Vector3.one);
            // Viewport corners (0,0) and (1,1) give the screen's edges in world space. These are
            // converted to the dialog's local space and inset by 110, so edges at -600 and 600
            // give -490 and 490.
            minDialogX = DialogUnitInfo.transform.InverseTransformPoint(min).x + 110;
            maxDialogX = DialogUnitInfo.transform.InverseTransformPoint(max).x - 110;
        }
    }
}
