/*
 * Lays out and animates the column of die views for one combat. Initialize grows a reusable pool
 * of GameUICombatDie views from the prefab so there is at least one per die, clears them, places
 * the grid beside the attacker on screen and subscribes to camera movement. After the camera
 * moves, LateUpdate repositions the grid once. Callers then assign models with SetRolledDieModels
 * and run the coroutines that show blank pips, reveal, highlight, darken and hide them, matching
 * each view to a die through its Model. Deactivate resets every view, unsubscribes and hides the
 * panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameUICombatResults : MonoBehaviour
{
    public UIGrid gridRolled;
    public GameObject prefabRolledDie;
    /// <summary>
    /// The pool grows but is never trimmed. After SetRolledDieModels, view i shows dice[i], and any
    /// extra views stay hidden.
    /// </summary>
    private List<GameUICombatDie> _rolledDieViews = new List<GameUICombatDie>();
    /// <summary>
    /// Set by the camera event and consumed in LateUpdate. Several moves within one frame therefore
    /// cause a single reposition, done after that frame's camera updates.
    /// </summary>
    private bool _camMoved;
    private CombatResults _model;
    #region Unity Overrides
    void LateUpdate()
    {
        if (_camMoved)
        {
            // Relies on _model having been set by Initialize, which is also the only place the
            // camera event is registered.
            OrientResults(_model
                          , _model.Attacker.transform
                          , _model.Defender.transform
                          );
            _camMoved = false;
        }
    }
    #endregion

    #region GameUICombatResults Methods
    /// <summary>
    /// The views are created before ResetResults so that new views are cleared along with old ones,
    /// and registration comes last so a camera move cannot reposition the grid before it has first
    /// been oriented.
    /// </summary>
    public void Initialize( CombatResults combat )
    {
        gameObject.SetActive(true);
        //create the number of views we need
        int maxNumDice = combat.Dice.Count;
        CreateEnoughRolledDieViews(maxNumDice);
        _model = combat;

        // hide and reset any of the previous rolled dice
        ResetResults();
        OrientResults( combat
                       , combat.Attacker.transform
                       , combat.Defender.transform
                       );
        RegisterEvents();
    }
    /// <summary>
    /// With a cellHeight of 40 and 5 dice, the grid is shifted up by 40 / 2 × 5 = 100 to centre it.
    /// The side offset is a tenth of the screen width, scaled up by zoom. For example, 1920 / 10 ×
    /// (1 + 0.5 / 2) = 240 px at ZoomPercent 0.5.
    /// </summary>
    public void OrientResults(CombatResults combat, Transform attackerTransform, Transform defenderTransform)
    {
        int maxNumDice = combat.Dice.Count;

        // center the grid on the proper side of the screen
        float zeroCenterOffset = gridRolled.cellHeight / 2f * maxNumDice;
        gridRolled.transform.localPosition = new Vector3(0f, zeroCenterOffset, 0f);

        // set our X position
        // --- set based on camera position
        Camera cam = CameraController.Instance.MainCamera;
        Vector3 battlefieldAttackerPosition = cam.WorldToScreenPoint(attackerTransform.position);
        Vector3 battlefieldDefenderPosition = cam.WorldToScreenPoint(defenderTransform.position);

        Vector3 adjustedPosition = battlefieldAttackerPosition;
        Vector3 sideOffset = new Vector3((float)Screen.width / 10f * (1f + CameraController.Instance.ZoomPercent / 2f), 0, 0);
        // If the attacker is right of the defender on screen, or level with it, the panel goes
        // further right and cellWidth is positive. Otherwise the panel goes left and the negative
        // cellWidth mirrors the grid's horizontal steps.
        if (battlefieldAttackerPosition.x >= battlefieldDefenderPosition.x)
        {
            adjustedPosition += sideOffset;
            gridRolled.cellWidth = Mathf.Abs(gridRolled.cellWidth);
        }
        else
        {
            adjustedPosition -= sideOffset;
            gridRolled.cellWidth = -Mathf.Abs(gridRolled.cellWidth);
        }
        gridRolled.Reposition();
        // The screen point is converted to UI space and applied to the grid's parent, so the
        // grid's own vertical centring offset is kept.
        gridRolled.transform.parent.localPosition = GameUIManager.Instance.ScreenSpaceIntoUISpace(adjustedPosition);
    }
    public void Deactivate()
    {
        foreach (GameUICombatDie dieView in _rolledDieViews)
        {
            dieView.ResetView();
        }
        UnregisterEvents();
        gameObject.SetActive(false);
    }
    /// <summary>
    /// Counts views that are Used or whose face icon is showing. A view that is both is counted
    /// once.
    /// </summary>
    public int GetNumberUsedDiePips()
    {
        int retVal = 0;
        foreach (GameUICombatDie dieView in _rolledDieViews)
        {
            if(dieView.State == GameUICombatDie.DieViewState.Used || dieView.IconVisible)
                ++retVal;
        }
        return retVal;
    }
    /// <summary>
    /// Views that receive a model keep their current visibility. Extra views are hidden at once but
    /// keep whatever model they had, and every die is paired with combat.Attacker as its source
    /// unit.
    /// </summary>
    public void SetRolledDieModels(CombatResults combat)
    { 
        GameUICombatDie currentView = null;
        List<CombatDie> dice = combat.Dice;

        for (int i = 0; i < _rolledDieViews.Count; i++)
        {
            currentView = _rolledDieViews[i];
            // hide those we don't need, show those we do
            if (i >= dice.Count)
            {
                currentView.SetState(GameUICombatDie.DieViewState.Hidden, false);
            }
            else
            {
                currentView.LoadModel(dice[i], combat.Attacker);
            }
        }
    }
    /// <summary>
    /// Indexes the pool up to the number of dice, so the pool must be at least that size, as
    /// Initialize ensures for the same combat. Only views still Hidden are shown, as blank rings in
    /// the attacker's faction colour, each 0.05 s apart with a reveal sound. The final 0.4 s wait
    /// lets the last flip finish.
    /// </summary>
    public IEnumerator CoroutineAnimateShowEmptyResults(CombatResults combat)
    {
        GameUICombatDie toDisplay = null;
        PlayerController attackingPlayer = GameController.Instance.GetPlayerForID(combat.Attacker.UnitData.PlayerID);

        int numDice = combat.Dice.Count;
        for (int i = 0; i < numDice; ++i)
        {
            toDisplay = _rolledDieViews[i];
            if (toDisplay.State == GameUICombatDie.DieViewState.Hidden)
            {
                toDisplay.LoadIconForSymbol(DieResult.Invalid, UnitData.UnitType.Invalid);
                toDisplay.SetRingForFaction(attackingPlayer.Data.Faction);
                toDisplay.SetState(GameUICombatDie.DieViewState.Normal, true);
                yield return new WaitForSeconds(.05f);
                AudioController.Play(SoundHookID.Combat_Pip_Reveal);
            }
        } 
        yield return new WaitForSeconds(GameUICombatDie.kFlipAnimationDuration);
    }

    /// <summary>
    /// Returns the model of the first view, in pool order, whose die has the wanted result and no
    /// continuous effect, or null if none matches.
    /// </summary>
    public CombatDie GetNextPipWithoutPipEffect(DieResult resultToFind)
    {
        foreach (GameUICombatDie dieView in _rolledDieViews)
        {
            if (dieView.Model != null && dieView.Model.Result == resultToFind)
            {
                if (!dieView.HasPipEffect)
                {
                    return dieView.Model;
                }
            }
        }
        return null;
    }
    public void AddContinuousPipEffectToDice(List<CombatDie> DiceToRevealWithEffect, EffectType pipFxType)
    {
        foreach (GameUICombatDie dieView in _rolledDieViews)
        {
            if (DiceToRevealWithEffect.Contains(dieView.Model))
            {
                dieView.StartContinousEffectOnPip(pipFxType);
            }
        }
    }
    public void SpawnOneshotEffectOnPip(List<CombatDie> DiceToHaveEffect, EffectType pipEffect)
    {
        foreach (GameUICombatDie dieView in _rolledDieViews)
        {
            if (DiceToHaveEffect.Contains(dieView.Model))
            {
                dieView.SpawnOneshotEffectOnPip(pipEffect);
            }
        }
    }
    /// <summary>
    /// For example, if Hit is wanted but a Lore result is being processed, a Lore pip is chosen
    /// instead. The PipLoreBG effect then makes that pip report HasPipEffect, so the next call
    /// picks the following matching pip.
    /// </summary>
    public void HighlightPipInDesiredDieResultResolution(CombatResults combat, DieResult desiredDieResultResolution)
    {
        if (combat == null) return;

        // sometimes we want to highlight a pip that isn't necessarily what's shown in the result, namely
        // this happens when something "converts a single die" which generally produces an extra LoRe pip
        // for that ability. If a die result is being processed we want to use that instead.
        CombatDie toHighlight = GetNextPipWithoutPipEffect((combat.DieResultProcessing == DieResult.Invalid)
            ? desiredDieResultResolution
            : combat.DieResultProcessing);
        // highlight the next "pip" that is of the appropriate type
        if (toHighlight != null)
        {
            List<CombatDie> diceToShow = new List<CombatDie>();
            diceToShow.Add(toHighlight);
            AddContinuousPipEffectToDice(diceToShow, EffectType.PipLoreBG);
        }
    }
    /// <summary>
    /// The sound is chosen from the first die's result alone. All listed views start their reveal
    /// together, each on its own coroutine, and the 0.2 s wait covers only the first step of their
    /// 0.4 s icon grow.
    /// </summary>
    public IEnumerator CoroutineAnimateRevealResults(List<CombatDie> diceToReveal)
    {
        if (diceToReveal == null || diceToReveal.Count == 0)
        {
            yield break;
        }
        DieResult groupSymbol = diceToReveal[0].Result;

        // show individual effects on the die in question
        foreach (GameUICombatDie dieView in _rolledDieViews)
        {
            if (diceToReveal.Contains(dieView.Model))
            {
                dieView.ReloadModelWithAnimation();
            }
        }
        SoundHookID hookToPlay = GetHookForDieSymbol(groupSymbol);
        AudioController.Play(hookToPlay);
        yield return new WaitForSeconds(0.2f);
    }

    /// <summary>
    /// Heroic uses the text-notification sound. Any unlisted result gives SoundHookID.Invalid.
    /// </summary>
    private SoundHookID GetHookForDieSymbol(DieResult dieSymbol)
    {
        switch (dieSymbol)
        {
            case DieResult.Hit:
                return SoundHookID.Combat_Pip_Result_Hit;
            case DieResult.Heroic:
                return SoundHookID.Effect_TextNotification;
            case DieResult.Lore:
                return SoundHookID.Combat_Pip_Result_Lore;
            case DieResult.Morale:
                return SoundHookID.Combat_Pip_Result_Morale;
            case DieResult.Miss:
                return SoundHookID.Combat_Pip_Result_Miss;
            default:
                return SoundHookID.Invalid;
        }
    }
    public IEnumerator CoroutineAnimateDarkenResults(List<CombatDie> diceToDarken)
    {
        yield return null;
    }
    /// <summary>
    /// Hides all views together. The 0.4 × 1.25 = 0.5 s wait matches the 0.1 s pop plus the 0.4 s
    /// shrink in each view's hide coroutine.
    /// </summary>
    public IEnumerator CoroutineHideResults()
    {
        // hide everything
        foreach (GameUICombatDie toHide in _rolledDieViews)
        {
            toHide.SetState(GameUICombatDie.DieViewState.Hidden, true);
        }
        yield return new WaitForSeconds(GameUICombatDie.kFlipAnimationDuration * 1.25f);
    }
    /// <summary>
    /// Waits 0.15 s after every view, whether or not it was updated, so six views take 0.9 s in
    /// all.
    /// </summary>
    public IEnumerator CoroutineUpdateResults(List<CombatDie> updatedDice)
    {
        int i = 0;
        while (i < _rolledDieViews.Count)
        {
            // show individual effects on the die in question
            if (updatedDice.Contains(_rolledDieViews[i].Model))
            {
                _rolledDieViews[i].ReloadModelWithAnimation();
            }
            yield return new WaitForSeconds(.15f);
            ++i;
        }
        yield return null;
    }
    /// <summary>
    /// Returns Vector3.zero when no view holds the die, which cannot be told apart from a die at
    /// the world origin.
    /// </summary>
    public Vector3 GetWorldPositionForDieView(CombatDie dieToFind)
    {
        foreach (GameUICombatDie dieView in _rolledDieViews)
        {
            if (dieView.Model == dieToFind)
            {
                return dieView.transform.position;
            }
        }
        return Vector3.zero;
    }
    /// <summary>
    /// Steps through the whole pool at 0.15 s per view, darkening only the listed dice, so the run
    /// time depends on the pool size.
    /// </summary>
    public IEnumerator CoroutineDarkenDice(List<CombatDie> diceToDarken)
    {
        foreach (GameUICombatDie toCheck in _rolledDieViews)
        {
            if (diceToDarken.Contains(toCheck.Model))
            {
                toCheck.SetState(GameUICombatDie.DieViewState.Used, true);
            }
            yield return new WaitForSeconds(.15f);
        }
        yield return null;
    }
    /// <summary>
    /// Same pacing as CoroutineDarkenDice, with listed dice moved to the Glow state, which shows
    /// them without restoring a dark tint.
    /// </summary>
    public IEnumerator CoroutineHighlightFaces(List<CombatDie> diceToHighlight)
    {
        foreach (GameUICombatDie toCheck in _rolledDieViews)
        {
            if (diceToHighlight.Contains(toCheck.Model))
            {
                toCheck.SetState(GameUICombatDie.DieViewState.Glow, true);
            }
            yield return new WaitForSeconds(.15f);
        }
        yield return null;
    }
    #endregion
    #region Camera Event Registration
    void RegisterEvents()
    {
        // Removing the handler first keeps repeated Initialize calls from subscribing it twice.
        // Removing a handler that was never added has no effect on a C# event.
        UnregisterEvents();
        CameraController.Instance.Moved += OnBattleCameraMoved;
    }
    void UnregisterEvents()
    {
        CameraController.Instance.Moved -= OnBattleCameraMoved;
    }
    void OnBattleCameraMoved()
    {
        _camMoved = true;
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// For example, a pool of 3 views and 5 dice creates 2 new views. If the pool is already large
    /// enough, nothing is created and the grid is not repositioned.
    /// </summary>
    private void CreateEnoughRolledDieViews(int numDieViews)
    {
        int viewsToCreate = numDieViews - _rolledDieViews.Count;
        if (viewsToCreate <= 0)
            return;

        // need to create one die view per type found
        for (int i = 0; i < viewsToCreate; ++i)
        {
            GameObject newObject = NGUITools.AddChild(gridRolled.gameObject, prefabRolledDie);
            GameUICombatDie newDieView = newObject.GetComponent<GameUICombatDie>();
            _rolledDieViews.Add(newDieView);
            // New views start hidden at once, so they do not appear until a later state change
            // shows them.
            newDieView.SetState(GameUICombatDie.DieViewState.Hidden, false);
        }
        gridRolled.Reposition();
    }
    private void ResetResults()
    {
        foreach (GameUICombatDie dieView in _rolledDieViews)
        {
            // Clearing the model keeps earlier dice from matching any Contains or equality checks
            // in the lookup and animation methods.
            dieView.LoadModel(null, null);
            dieView.SetState(GameUICombatDie.DieViewState.Hidden, false);
        }
        _camMoved = false;
    }
    #endregion
}
