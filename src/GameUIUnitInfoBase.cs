using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Info panel for one unit: name, keyword, stat labels coloured against base values, and a pooled
/// row of ability/modifier buttons whose selection fills the title and description area.
/// </summary>
public class GameUIUnitInfoBase : MonoBehaviour {
    #region data

    public UITexture TexTopper;
    public UILabel LblName;
    public UILabel LblKeyword;
    public UILabel LblMovement;
    public UILabel LblCombat;
    public UILabel LblHealth;

    public UILabel LblSelectedTitle;
    public UILabel LblSelectedDescription;

    public GameObject PrefabModifierButton;
    public UIGrid LayoutButtons;
    public UITable LayoutMain;

    public GameUIUnitCombatPercentages DiePercentages;

    public UITexture TexBG;

    /// <summary>
    /// Buttons on screen are in _usedButtons; returned ones wait in _pool. A button is never in
    /// both lists.
    /// </summary>
    private List<GameUIUnitInfoButton> _usedButtons = new List<GameUIUnitInfoButton>();
    private Queue<GameUIUnitInfoButton> _pool = new Queue<GameUIUnitInfoButton>();
    private UnitController _model;
    private GameUIUnitInfoButton _selectedButton;
    protected bool _isVisible;
    #endregion

    #region Public Methods

    /// <summary>
    /// Gets a value indicating whether this <see cref="GameUIUnitInfoBase"/> is visible.
    /// </summary>
    /// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
    public bool Visible {
        get { return _isVisible; }
    }

    #endregion

    #region Life Cycle
    
    /// <summary>
    /// Tapped handlers are removed only for pooled buttons, so every used button is returned to the
    /// pool first.
    /// </summary>
    void OnDestroy(){
        ReturnAllButtons();
        GameUIUnitInfoButton button = null;

        //clean up the  buttonspool to ensure no ref leaks
        while (_pool.Count > 0)
        {
            button = _pool.Dequeue();
            button.Tapped -= this.OnButtonTapped;
        }

        _pool.Clear();

        if(TexTopper != null) UITextureResourceWrapper.ResourceWrapperUnload(TexTopper);
        if (TexBG != null) UITextureResourceWrapper.ResourceWrapperUnload(TexBG);
    }

    void OnDisable(){
        // NOTE: Fancy hack, for some reason the buttons don't get reset correctly
        //  on OnDestroy or OnDisable.  So call it both times just for a little
        //  redundancy.
        this.ReturnAllButtons();
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Sets _model before anything else, because the stat labels and the button coroutine both read
    /// it.
    /// </summary>
    public virtual void ShowUnit(UnitController unitToShow) {
        this.gameObject.SetActive(true);
        _model = unitToShow;

        this.LoadTopperForRace(UnitData.GetFactionFromUnitType(unitToShow.UnitData.UnitID));
        
        LblName.text = UnitData.GetLocalizedName(unitToShow.UnitData.UnitID);
        LblKeyword.text = unitToShow.UnitData.KeywordString;

        // The buttons are built in a coroutine, so they are still being created while the stat
        // labels below are filled in this same call.
        StartCoroutine(CoroutineLoadModelButtons()); 

        LoadUnitStat(LblMovement, _model.UnitData.MoveRadius, _model.GetMovementValue());
        LoadUnitStat(LblCombat, _model.UnitData.CombatValue, _model.GetMaxCombatValue());
        LoadUnitStat(LblHealth, _model.UnitData.MaxHP, _model.UnitData.CurrentHP);
    }

    public virtual void Hide()
    {
        this.ReturnAllButtons();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// An index outside the used buttons is ignored. A valid index behaves like a tap, so picking
    /// the current button does nothing.
    /// </summary>
    public void SetButtonSelected(int buttonIndex){
        if (buttonIndex >= 0 && buttonIndex < this._usedButtons.Count) {
            this.OnButtonTapped(this._usedButtons[buttonIndex]);
        }
    }
    #endregion

    #region Utility

    /// <summary>
    /// Shows curVal in red below startVal, green above it and white when equal. For example, base 3
    /// and current 5 shows "5" in green.
    /// </summary>
    private void LoadUnitStat(UILabel lblToChange, int startVal, int curVal) {
        lblToChange.text = curVal.ToString();
        if (startVal > curVal) {
            lblToChange.color = Color.red;
        }else if (startVal < curVal) {
            lblToChange.color = Color.green;
        } else {
            lblToChange.color = Color.white;
        }
    }

    /// <summary>
    /// Loads the source details.
    /// </summary>
    /// <param name="source">Source.</param>
    private void LoadSourceDetails(IModifierSource source) {
        // if this is an ability
        if (source is UnitAbilityStats) {
            // NOTE: Feature hack, special handling for this ability BC it's a complex one with odds.
            LblSelectedTitle.text = source.ModifierTitle;
            this.LblSelectedDescription.gameObject.SetActive(false);
            this.DiePercentages.gameObject.SetActive(true);
            // else if this is a modifier source
        } else {
            this.LblSelectedDescription.gameObject.SetActive(true);
            // if we are going to use alt description
            if (source is IModifierSourceAltDescription) {
                var altDesc = (source as IModifierSourceAltDescription);
                LblSelectedTitle.text = altDesc.GetModifierTitleTarget(_model);
                LblSelectedDescription.text = altDesc.GetModifierDescriptionTarget(_model);
                // else just load it from the model
            } else {
                LblSelectedTitle.text = source.ModifierTitle;
                LblSelectedDescription.text = source.ModifierDescription;
            }
            this.DiePercentages.gameObject.SetActive(false);
        }

        // The table is repositioned a frame later, once the labels have sized to their new text.
        this.StartCoroutine(this.CoroutineWaitFrameAndUpdateLayout());
    }

    #endregion

    #region Coroutines

    /// <summary>
    /// Builds one button per distinct source: abilities first, then the hunter ability, then
    /// modifiers. The sources list removes duplicates, so a source that is both an ability and a
    /// modifier shows only once.
    /// </summary>
    private IEnumerator CoroutineLoadModelButtons(){
        ReturnAllButtons();

        PlayerController owner = null;
        bool isLocalPlayerOwner = true;

        if (GameController.Instance != null){
            owner = (_model != null) ? GameController.Instance.GetPlayerForID(_model.UnitData.PlayerID) : null;
            isLocalPlayerOwner = (owner != null) && owner.IsLocalPlayer;
        }
        
        List<IModifierSource> sources = new List<IModifierSource>();

        // _model is dereferenced here without a null check, so ShowUnit must have set it.
        UnitAbilityBase[] unitAbilities = _model.GetComponents<UnitAbilityBase>();
        DiePercentages.gameObject.SetActive(false);
        this.LoadDiePercentages();
        foreach(var ability in unitAbilities){
            // if the unit should be hidden or it's already in the list, do nothing
            if(ability.Hidden || sources.Contains(ability)) continue;
            
            // Otherwise instance the button and set up the ui
            GameUIUnitInfoButton unitButton = GetUnitInfoButton();
            unitButton.LoadModel(ability);
            sources.Add(ability);
        }

        // Make a fake ability for Monster Hunter if player has unlocked.
        CampaignData campaign = PersistentGameObject.Instance.GetComponent<CampaignData>();
        // The hunter ability component is added to this panel's own object, not to the unit, and
        // only when the unit has no such ability already.
        if (campaign != null && campaign.LegendHunterUnlocked && _model.UnitData.HasKeyword(UnitData.UnitKeyword.Infantry)) {
			DebugBehaviour.Log("UnitInfoBase - Found Campaign and Monster Hunter: " + campaign.LegendHunterUnlocked);
            if(sources.Find((IModifierSource source) => {return source is UnitAbilityLegendHunter;}) == null){
                // AddMissingComponent reuses an existing component, so showing the panel
                // repeatedly does not stack copies.
                var hunterAbility = NGUITools.AddMissingComponent<UnitAbilityLegendHunter>(this.gameObject);
                GameUIUnitInfoButton unitButton = this.GetUnitInfoButton();
                unitButton.LoadModel(hunterAbility);
                sources.Add(hunterAbility);
            }
        }

        // Grab all the unit's mods. These will be what is displayed on unit dialog window.
        // FEATURE HACK: Optimization for slower devices on large battles, costly GetModifiers call.
        ModifierBase[] unitMods = _model.GetModifiersFast<ModifierBase>(false);
        // Now use the mods to create buttons
        if(unitMods != null) {
            foreach(ModifierBase toCheck in unitMods) {
                // FEATURE HACK: This line is needed because mods become null when new ones
                //  are added during battle. Not sure why, but this fixes it.
                if(toCheck == null || toCheck.Source == null || sources.Contains(toCheck.Source)) {
                    continue;
                }
                // If this modifier isn't supposed to be shown, or it is hidden and this player doesn't own the unit
                if(!toCheck.ShowInUnitDialog || (toCheck.IsHidden && !isLocalPlayerOwner)) {
                    continue;
                }
                // Instance a new button and using the prefab, load it up
                var unitButton = GetUnitInfoButton();
                unitButton.LoadModel(toCheck.Source);
                sources.Add(toCheck.Source);
            }

        }

        sources.Clear();

        // first ability gets selected by default
        this._selectedButton = null;
        if (_usedButtons.Count > 0) {
            OnButtonTapped(_usedButtons[0]);
        } else {
            // reset the description in case it had stale ui
            this.LblSelectedTitle.text = LblSelectedDescription.text = string.Empty;
        }

        LayoutButtons.Reposition();

        // The table is repositioned one frame after the grid, so it measures the grid's final
        // size.
        yield return null;

        this.StartCoroutine(this.CoroutineWaitFrameAndUpdateLayout());
    }

    private void LoadDiePercentages() {
        // FEATURE HACK: Since we don't have time to do a proper view/model system, we'll just do this here
        if(this._model == null) return;
        this.DiePercentages.LoadModel(this._model);
    }

    /// <summary>
    /// Coroutine to wait a frame, then reposition the table.
    /// </summary>
    /// <returns>The wait frame and update layout.</returns>
    private IEnumerator CoroutineWaitFrameAndUpdateLayout() {
        yield return null;
        this.LayoutMain.Reposition();
    }

    /// <summary>
    /// Sets the topper texture via mobile texture caching when the unit dialog is opened.
    /// </summary>
    /// <param name="unitFaction">Current unit to reference faction.</param>
    private void LoadTopperForRace(Faction unitFaction){
        string textureName = "Factions/UnitInfoTopper_";
        switch(unitFaction) {
            case Faction.Daqan:
            case Faction.Bandit:
                textureName += "Daqan";
                break;
            case Faction.Uthuk:
                textureName += "Uthuk";
                break;
        }

        UITextureResourceWrapper.ResourceWrapperLoad(TexTopper, textureName);
    }

    #endregion

    #region Private Methods

    private void ReturnAllButtons() {
        // Disable the buttons and put them back in the queue for later
        foreach(var button in _usedButtons) {
            button.gameObject.SetActive(false);
            _pool.Enqueue(button);
        }
        // Clear the used buttons
        _usedButtons.Clear();
    }

    /// <summary>
    /// Only newly created buttons subscribe to Tapped. Pooled buttons keep their existing
    /// subscription, so the handler is never added twice.
    /// </summary>
    private GameUIUnitInfoButton GetUnitInfoButton() {
        GameUIUnitInfoButton button = null;

        if(_pool.Count > 0) {
            button = _pool.Dequeue();
        } else {
            var go = NGUITools.AddChild(LayoutButtons.gameObject, PrefabModifierButton);
            button = go.GetComponent<GameUIUnitInfoButton>();
            button.Tapped -= this.OnButtonTapped;
            button.Tapped += this.OnButtonTapped;
        }

        // Set unique name for debugging
        button.gameObject.name = "UnitInfoButton(" + _usedButtons.Count + ")";
        // Add it to the used list cause we're going to use it
        _usedButtons.Add(button);
        button.gameObject.SetActive(true);

        return button;
    }

    #endregion

    #region Event Handlers

    /// <summary>
    /// Ignores repeat taps on the selected button, then updates the highlight on every button
    /// before loading the details.
    /// </summary>
    private void OnButtonTapped(GameUIUnitInfoButton tappedButton) {
        // If the user tapped the same, then do nothing
        if(tappedButton == this._selectedButton) return;
        this._selectedButton = tappedButton;
        
        // For each button, highlight them if they are selected or not.
        foreach(var button in this._usedButtons) {
            button.SetSelected(button == this._selectedButton);
        }

        // Load the details.
        this.LoadSourceDetails(this._selectedButton.Model);

    }

    #endregion

}
