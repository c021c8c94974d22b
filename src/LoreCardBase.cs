//Purpose: to create a Lore Card base with common methods of use
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// Base for every lore card. It keeps the card's cost and play type, and it records the modifiers
/// and particle visuals it places on targets so that all of them can be removed once its modifiers
/// expire. Listeners follow two events: CardPlayableWillChange when playability flips and Done when
/// a play finishes.
/// </summary>
public abstract class LoreCardBase
{
    /// <summary>
    /// Defensive cards carry extra rules: one per turn, only in the attack or mobility phase, and
    /// hidden from the local player until revealed when an enemy plays them.
    /// </summary>
    public enum LoreCardPlayType
    {
        Offensive,
        Defensive
    }

    /// <summary>
    /// The enum name of this ID forms every localization key and resource path below.
    /// </summary>
    protected LoreCardID _typeID;
    protected LoreCardPlayType _playType;

    protected string _phaseIcon;

    public int Cost;
    public int Uid;

    /// <summary>
    /// Modifiers this card has applied. When the last one is removed through ModifierDestroyed,
    /// every remaining effect and visual of the card is cleared.
    /// </summary>
    protected List<ModifierBase> _addedMods = new List<ModifierBase>();
    /// <summary>
    /// Holds at most one visual per target. A null value marks a target whose visual is still
    /// waiting out the delay in CoroutineAddVisualsToTarget.
    /// </summary>
    protected Dictionary<IModifierTarget, GameObject> _addedVisuals = new Dictionary<IModifierTarget, GameObject>();

    /// <summary>
    /// Cleared by PayLore and set when a cancel modifier stops the card; CardComplete reads it to
    /// skip the lore shield.
    /// </summary>
    protected bool _wasCancelled;
    /// <summary>
    /// Playability from the last check, kept so that the change event fires only on a transition.
    /// </summary>
    protected bool _lastCheckWasPlayable;

    /// <summary>
    /// Both events start with an empty delegate, so they can be invoked when nobody has subscribed.
    /// </summary>
    public Action<LoreCardBase, bool> CardPlayableWillChange = delegate { };
    public Action<LoreCardBase> Done = delegate { };

    // --------- GETTERS -----------

    public LoreCardID ID
    {
        get { return _typeID; }
    }

    public LoreCardPlayType GetPlayType
    {
        get { return _playType; }
    }

    public string PhaseSpriteIcon
    {
        get { return _phaseIcon; }
    }

    public string LocalizationName
    {
        get { return GetLoreName(_typeID); }
    }

    public string LocalizationDescription
    {
        get { return GetPlayerLoreDescription(_typeID); }
    }

    public string ResourcePathImage
    {
        get { return GetLoreBigImageResourcePath(_typeID); }
    }

    public string ResourcePathMedImage
    {
        get { return GetLoreMediumImageResourcePath(_typeID); }
    }

    public string ResourcePathIcon
    {
        get { return GetLoreIconImageResourcePath(_typeID); }
    }

    public bool IsPlayableLastCheck
    {
        get { return _lastCheckWasPlayable; }
    }

    public string IconSpriteName
    {
        get { return GetSpriteLoreCardPlayType(_playType); }
    }

    // ----------- IMODIFIERSOURCE INHERITENCE --------------

    public string ModifierTitle{ 
        get { return LocalizationName; } 
    }

    public string ModifierDescription {
        get { return LocalizationDescription; }
    }

    // ------------ METHODS ----------------

    #region IModifierTarget Methods
    public virtual bool DestroyModifierAfterDisplay(ModifierBase mod)
    {
        // By default the modifier stays after it is displayed.
        return false;
    }

    /// <summary>
    /// Removes the destroyed modifier and then tidies up in steps. For example, with two mods on
    /// unit A and one on unit B: destroying B's mod removes B's visual; destroying one of A's mods
    /// keeps A's visual because the other still targets A; when the list is empty, all effects are
    /// cleared.
    /// </summary>
    public virtual void ModifierDestroyed(ModifierBase destroyedMod )
    {
        _addedMods.RemoveAll(mod => mod == destroyedMod);

        // If no other mods from this card are tied to this target, remove any visuals that are on that target
        if(_addedMods.Find(mod => mod.Target == destroyedMod.Target) == null)
            RemoveVisualsFromTarget(destroyedMod.Target);

        // Because the list is already empty at this point, RemoveAllLoreCardEffects only clears
        // the visuals before it returns early.
        if (_addedMods.Count == 0)
            RemoveAllLoreCardEffects();
    }
    #endregion

    /// <summary>
    /// The default waits one frame and shows nothing.
    /// </summary>
    public virtual IEnumerator CoroutineDisplayEffect(CombatResults combat)
    {
        yield return null;
    }

    // the returned value from this function determines if a defensive lore card has an effect
    // players can see the units animation as well as any flavorful sound effects
    public virtual bool WillHaveCombatEffect(CombatResults combat)
    {
        return true;
    }

    /// <summary>
    /// Checks the current player, not the local player. It fails when no player is set, when lore
    /// is short (Cost 3 with LoreCount 2 fails), when the card isn't in that player's hand, or
    /// while a utility is running.
    /// </summary>
    public virtual bool CanLoreCardBePlayed()
    {
        var player = GameController.Instance.CurrentPlayer;
        if (player == null || player.Data.LoreCount < Cost || !player.GetLoreHand().Contains(this) || GameController.Instance.IsUtilityRunning)
            return false;

        if (_playType == LoreCardPlayType.Defensive)
        {
            if (player.Data.PlayedDefensiveLoreCardThisTurn)
                return false;

            if (!IsCorrectDefensivePhaseTimingWindow())
                return false;
        }

        return true;
    }

    /// <summary>
    /// Only the attack and mobility phases qualify. When the current player is local or AI, the
    /// window opens only once the phase reports it is done; against a human opponent it is open
    /// throughout those phases.
    /// </summary>
    protected bool IsCorrectDefensivePhaseTimingWindow()
    {
        var gameController = GameController.Instance;
        if(!(gameController.CurrentPhase is PhaseAttack || gameController.CurrentPhase is PhaseMobility))
            return false;
        
        if(gameController.CurrentPlayer == gameController.LocalPlayer || gameController.CurrentPlayer.IsAI)
        {
            // local player or ai uses pre escalation declaration window
            return gameController.CurrentPhase.IsPhaseDone();
        }
        else
        {
            // for human controlled opponent, local player gets a
            // window during attack phase to declare whether response
            // will be escalation or defensive lore

            return true;
        }
    }

    /// <summary>
    /// Sets the same hidden flag on every modifier this card has added.
    /// </summary>
    protected void SetAllModsVisibility(bool isHidden)
    {
        if (_addedMods != null)
        {
            foreach (ModifierBase mod in _addedMods)
            {
                mod.IsHidden = isHidden;
            }
        }
    }

    /// <summary>
    /// When a card implements both interfaces, ILoreAdhoc's Reset wins. Clearing the cached flag
    /// means the next CheckPlayability will raise the event if the card is playable.
    /// </summary>
    public void ResetCard() 
    {
        if (this is ILoreAdhoc)
        {
            ((ILoreAdhoc)this).Reset();
        }
        else if (this is ILorePredetermine)
        {
            ((ILorePredetermine)this).Reset();
        }

        _lastCheckWasPlayable = false;
    }
    
    /// <summary>
    /// The event fires before the cache is updated, so a handler that reads IsPlayableLastCheck
    /// still sees the old value.
    /// </summary>
    public virtual void CheckPlayability()
    {
        var playableNow = CanLoreCardBePlayed();
        if (playableNow != _lastCheckWasPlayable)
        {
            CardPlayableWillChange(this, playableNow);
            _lastCheckWasPlayable = playableNow;
        }

    }

    /// <summary>
    /// Hook used when the deck is built: returning false leaves the card out for this set of
    /// deployed units. The default keeps it.
    /// </summary>
    public virtual bool IncludeCardInDeckForUnits(IEnumerable<UnitController> playerUnits)
    {
        return true;
    }

    /// <summary>
    /// Returns true only when the caller should go on and apply the effect. It returns false either
    /// when the card can't be played (nothing is paid) or when the card was cancelled (lore is
    /// paid, and the card is completed and discarded).
    /// </summary>
    public virtual bool PlayCardLocalPlayer()
    { 
        // This should be the ONLY PLACE where CardComplete is called for the Local Player

        if (!CanLoreCardBePlayed())
        {
            DebugBehaviour.Log("Trying to play a card that can't be played: " + _typeID);
            return false;
        }

        // Payment comes before the cancel check, so a cancelled card still costs its lore.
        PayLore();

        TestFlightSDK.PassCheckpoint("LoreCard Played: " + _typeID);
        GameController.Instance.LocalPlayer.IsCastingLoreCard = true;

        // Only the first cancel modifier on the current player is used. The card that supplied it
        // is revealed for the next player, and the cancellation runs alongside as a separate
        // coroutine.
        var cancelCardMods = GameController.Instance.CurrentPlayer.GetModifiers<ModifierPlayerCancelLorePower>();
        if(cancelCardMods.Count > 0)
        {
            var mod = cancelCardMods.First();

            PersistentGameObject.Instance.StartCoroutine(CoroutineRevealHiddenDefensiveCard(GameController.Instance.GetNextPlayer(), mod.Source as LoreCardBase ));
            PersistentGameObject.Instance.StartCoroutine(mod.CoroutinePerform());

            // Clearing the flag that PayLore just set lets the player try another defensive card
            // this turn.
            if (_playType == LoreCardPlayType.Defensive)
                GameController.Instance.CurrentPlayer.Data.PlayedDefensiveLoreCardThisTurn = false;

            _wasCancelled = true;
            CardComplete(null);
            return false;
        }
     
        return true;
    }

    public override string ToString()
    {
        return string.Format("{0}", LocalizationName );
    }


	/// <summary>
	/// Entry point for a card played by another player over the network. The base ignores the
	/// targets and runs the enemy sequence to completion.
	/// </summary>
	public virtual IEnumerator CoroutinePlayNetCard(uint[] targets)
	{
        yield return PersistentGameObject.Instance.StartCoroutine(CoroutineEnemyLoreCardPlayed());
	}

    /// <summary>
    /// Steps run in a fixed order: shield, network submit, discard from the current player's hand,
    /// clear the casting flag, then Done. Done fires last, so listeners see the card already out of
    /// the hand.
    /// </summary>
    protected void CardComplete(params uint[] targets)
    {
        //This can hit a race condition where the screen is ready, but the data hasn't been applied to the controller yet, which is what happens next
        var player = GameController.Instance.CurrentPlayer;
        // An uncancelled defensive card shows a shield marker on its caster.
        if (_playType == LoreCardPlayType.Defensive && !_wasCancelled)
            GameUIManager.Instance.ShowLoreShieldForPlayer(player);
        player.SubmitNetPlayedLoreCard(this, targets);
        
        // we would typically wait for CoroutineExecuteResults to finish (don't wait for z deck), but PlayerController's IsSynchronized is disparate from local, so...
        GameController.Instance.CurrentPlayer.DiscardLoreCardFromHand(this);

        GameController.Instance.CurrentPlayer.IsCastingLoreCard = false;

        Done(this);
        
    }

    /// <summary>
    /// Playability is re-checked at each new phase because the defensive timing window depends on
    /// the phase.
    /// </summary>
    protected virtual void OnPhaseBegan(PhaseBase newPhase)
    {
        CheckPlayability();
    }

    /// <summary>
    /// Always charges the current player and has no lower bound: LoreCount 5 with Cost 2 leaves 3.
    /// For an enemy's defensive card, the hidden amount is set to the cost, so the UI shows what
    /// was spent without showing the card.
    /// </summary>
    protected void PayLore()
    {
        _wasCancelled = false;

        PlayerController player = GameController.Instance.CurrentPlayer;
        player.Data.LoreCount -= Cost;

        if (_playType == LoreCardPlayType.Defensive)
            player.Data.PlayedDefensiveLoreCardThisTurn = true;

        if (_playType == LoreCardPlayType.Defensive && player.IsEnemyToLocalPlayer)
            GameUIManager.Instance.SetHiddenLoreAmountForPlayer(player, Cost);

        GameUIManager.Instance.SetLoreQtyForPlayer(GameController.Instance.CurrentPlayer);
    }

    /// <summary>
    /// Visuals are added through a coroutine, so they appear after its delay rather than right
    /// away.
    /// </summary>
    protected virtual void AddVisualsToTarget( IModifierTarget target )
    {
        PersistentGameObject.Instance.StartCoroutine(CoroutineAddVisualsToTarget(target, GameController.Instance.CurrentPlayer));
    }

    protected virtual void AddVisualsToTarget(IModifierTarget target, PlayerController player)
    {
        PersistentGameObject.Instance.StartCoroutine(CoroutineAddVisualsToTarget(target, player));
    }

    /// <summary>
    /// The key is removed at once, even for a pending null entry. A CoroutineAddVisualsToTarget
    /// still waiting then finds its key gone and creates nothing. An existing object fades out
    /// rather than vanishing.
    /// </summary>
    protected virtual void RemoveVisualsFromTarget( IModifierTarget target )
    {
        if (!_addedVisuals.ContainsKey(target))
        {
            return;
        }

        GameObject visualObj = _addedVisuals[target];
        _addedVisuals.Remove(target);

        if (PersistentGameObject.Instance != null && visualObj != null)
            PersistentGameObject.Instance.StartCoroutine(CoroutineStopEmittingThenDestroy(visualObj));
    }

    /// <summary>
    /// Pending null entries are simply dropped, which also stops their coroutines from creating
    /// visuals.
    /// </summary>
    protected virtual void RemoveAllVisuals()
    {
        foreach (var visual in _addedVisuals)
        {
            if (visual.Value != null)
                PersistentGameObject.Instance.StartCoroutine(CoroutineStopEmittingThenDestroy(visual.Value));
        }

        _addedVisuals.Clear();
    }

	/// <summary>
	/// For example, Daqan_Assault maps to the key "Lore_Daqan_Assault_Title".
	/// </summary>
	public static string GetLoreName( LoreCardID typeID )
    {
        return Localization.Get(string.Format("Lore_{0}_Title", typeID));
    }

	public static string GetPlayerLoreDescription( LoreCardID typeID )
    {
        return Localization.Get(string.Format("Lore_{0}_Description_Player", typeID));
    }

	public static string GetEnemyLoreDescription( LoreCardID typeID )
	{
		return Localization.Get(string.Format("Lore_{0}_Description_Enemy", typeID));
	}

    /// Resources/Lore/Big
	public static string GetLoreBigImageResourcePath( LoreCardID typeID )
    {
        // For example, Daqan_Assault gives "Lore/Big/Daqan_Assault_Big".
        return string.Format("Lore/Big/{0}_Big", typeID);
    }

    /// Resources/Lore/Medium
    public static string GetLoreMediumImageResourcePath(LoreCardID typeID)
	{
		return string.Format("Lore/Medium/{0}", typeID);
	}

    /// Resources/Lore/Icon
	public static string GetLoreIconImageResourcePath( LoreCardID typeID )
    {
        return string.Format("Lore/Icon/{0}_Icon", typeID);
    }
		
	/// <summary>
	/// Every play type maps to the same sprite name at present.
	/// </summary>
	public static string GetSpriteLoreCardPlayType( LoreCardBase.LoreCardPlayType cardPlayType )
	{
		switch(cardPlayType)
		{
			case LoreCardBase.LoreCardPlayType.Offensive:
                return "icon_LoreEffect"; // icon_escalation not existing
			case LoreCardBase.LoreCardPlayType.Defensive:
                return "icon_LoreEffect";
			default:
				return "icon_LoreEffect";
		}
	}

    /// <summary>
    /// A null target is ignored. Each modifier on the target is destroyed and then removed from the
    /// list, and removing one that is already gone does no harm.
    /// </summary>
    public virtual void RemoveLoreCardFromTarget( IModifierTarget target )
    {
        if (target == null)
            return;

        // List defProc instead of IEnum to avoid enumerator modified exception
        List<ModifierBase> mods = new List<ModifierBase>();
        foreach (ModifierBase mod in _addedMods)
        {
            if (mod.Target == target)
                mods.Add(mod);
        }

        foreach (ModifierBase def in mods)
        {
            def.DestroyModifier();
            _addedMods.Remove(def);
        }
    }

    /// <summary>
    /// Clears visuals first, gathers each distinct target once, then removes the card's modifiers
    /// target by target. Any modifier still left is destroyed directly before the list is emptied.
    /// </summary>
    protected virtual void RemoveAllLoreCardEffects()
    {
        RemoveAllVisuals();

        if (_addedMods == null || _addedMods.Count == 0)
            return;

        var targets = new HashSet<IModifierTarget>();
        foreach (ModifierBase mod in _addedMods)
        {
            if (!targets.Contains(mod.Target))
                targets.Add(mod.Target);
        }

        foreach (IModifierTarget target in targets)
        {
            RemoveLoreCardFromTarget(target);
        }

        foreach(var mod in _addedMods)
        {
            // In case the first removeFromTarget didn't work
            mod.DestroyModifier();
        }

        _addedMods.Clear();
    }

    // this particle effect removal style is required because of an odd Unity component destruction mechanic
    // if you try to destroy a particle system near the beginning of its life, it will cancel all of its particles unfortunately
    IEnumerator CoroutineStopEmittingThenDestroy(GameObject particleObj)
    {
        if (particleObj == null)
            yield break;

        ParticleSystem[] childEffects = particleObj.GetComponentsInChildren<ParticleSystem>();
        if (childEffects != null)
        {
            foreach (ParticleSystem toStop in childEffects)
            {
                toStop.Stop();
            }

            bool isPlaying = true;
            while (isPlaying)
            {
                yield return new WaitForSeconds(0.25f);

                isPlaying = false;
                for (int i = 0; i < childEffects.Length; i++)
                {
                    if (childEffects[i] != null && childEffects[i].IsAlive())
                    {
                        isPlaying = true;
                        break;
                    }
                }

            }
        }

        GameObject.Destroy(particleObj);
    }

    /// <summary>
    /// Replaces any visual already on the target. A null entry reserves the target during a
    /// two-second delay, after which a faction effect is created and parented to the target so that
    /// it follows it.
    /// </summary>
    protected IEnumerator CoroutineAddVisualsToTarget(IModifierTarget target, PlayerController castingPlayer)
	{
        // In this case, we can expect the player to rarely have more than one lore card effect, since it doesn't combine / replace like other effects,
        // but rather stacks for each lore applied. Having multiple might look confusing or super buggy.
        if(_addedVisuals.ContainsKey(target))
        {
            RemoveVisualsFromTarget(target);
        }

		// The old visual has already been removed by this point, even if the player turns out to
		// be null.
		if (castingPlayer == null)
		{
			DebugBehaviour.LogWarning("CoroutineAddVisualsToPlayer - Player Object is null!");
			yield break;
		}
	
		// The key was removed above, so Add won't meet an existing key. If a second call comes for
		// the same target, it removes this entry, and this coroutine aborts after its wait.
		_addedVisuals.Add(target, null);

        // This WaitForSeconds is here to allow time for effect targeting animations to play before the effect visual plays on the target
        // Essentially, it will sync up the effect visuals to account for other targeting animations having to occure first.
        yield return new WaitForSeconds(2.0f);


        // Removal during the delay cancels creation.
        if (!_addedVisuals.ContainsKey(target))
            yield break;

        EffectBase loreFx = null;
		// Daqan casters get their own effect; every other faction, Bandit included, gets the Uthuk
		// effect.
		if (castingPlayer.Data.Faction == Faction.Daqan)
		{
			loreFx = EffectFactory.Create(EffectType.LorePowerOnUnitPassive, target.GetGameObject().transform.position);
		}
		else
		{
			loreFx = EffectFactory.Create(EffectType.LorePowerOnUnitPassiveUthuk, target.GetGameObject().transform.position);
		}

		loreFx.transform.parent = target.GetGameObject().transform;

        _addedVisuals[target] = loreFx.gameObject;
	}

    /// <summary>
    /// Reveals this card itself.
    /// </summary>
    protected IEnumerator CoroutineRevealHiddenDefensiveCard(PlayerController castingPlayer )
    {
        return CoroutineRevealHiddenDefensiveCard(castingPlayer, this);
    }

    /// <summary>
    /// Zeroes the hidden lore amount, shows the card as an enemy lore notification, refreshes the
    /// enemy lore count, and holds for one second.
    /// </summary>
    protected IEnumerator CoroutineRevealHiddenDefensiveCard(PlayerController castingPlayer, LoreCardBase cardToReveal)
    {
        var ui = GameUIManager.Instance;
        GameUIManager.Instance.SetHiddenLoreAmountForPlayer(castingPlayer, 0);
        ui.NotificationArea.LoreNotification.Show(cardToReveal, Localization.Get("UI_GameNotification_EnemyLoreCard"), castingPlayer.IsLocalPlayer, castingPlayer.Data.Faction, true);
        ui.EnemyArea.ShowNewLoreQty(castingPlayer.Data.LoreCount);
        yield return new WaitForSeconds(1.0f);
    }

    /// <summary>
    /// Tutorial version: it pays and shows the card, with no cancel check and no closing wait.
    /// </summary>
    public virtual IEnumerator CoroutineEnemyTutorialLoreCardPlayed()
    {
        PlayerController castingPlayer = GameController.Instance.CurrentPlayer;
        PayLore();

        yield return PersistentGameObject.Instance.StartCoroutine(GameUIManager.Instance.EnemyArea.CoroutineShowLoreUsedEffect());

        GameUIManager.Instance.NotificationArea.LoreNotification.Show(this, Localization.Get("UI_GameNotification_EnemyLoreCard"), castingPlayer == GameController.Instance.LocalPlayer, castingPlayer.Data.Faction, false);
    }

    /// <summary>
    /// Runs for an enemy's card. If the caster has a cancel modifier, the card is shown, the
    /// cancellation runs in full, the hidden amount is cleared, and the card is completed as
    /// cancelled. Otherwise a defensive card shows only a text notice so that it stays hidden,
    /// while an offensive card is shown.
    /// </summary>
    public virtual IEnumerator CoroutineEnemyLoreCardPlayed()
    {
        PlayerController castingPlayer = GameController.Instance.CurrentPlayer;
        PayLore();

        // notify the enemy has used a lore card
        yield return PersistentGameObject.Instance.StartCoroutine(GameUIManager.Instance.EnemyArea.CoroutineShowLoreUsedEffect());

        // The check is on the caster's own modifiers, the same player PayLore just charged.
        var cancelModifiers = GameController.Instance.CurrentPlayer.GetModifiers<ModifierPlayerCancelLorePower>();

        // if there's a cancel modifier, it will auto play immediately
        if (cancelModifiers.Count > 0)
        {
            GameUIEnemyArea enemyUI = GameUIManager.Instance.EnemyArea;
            GameUIManager.Instance.NotificationArea.LoreNotification.Show(this, Localization.Get("UI_GameNotification_EnemyLoreCard"), castingPlayer.IsLocalPlayer, castingPlayer.Data.Faction, true);
        
            ModifierPlayerCancelLorePower firstCancel = cancelModifiers.First();
            yield return PersistentGameObject.Instance.StartCoroutine(firstCancel.CoroutinePerform());

            GameUIManager.Instance.SetHiddenLoreAmountForPlayer(castingPlayer, 0);
            enemyUI.SetLoreQty(castingPlayer.Data.LoreCount);

            _wasCancelled = true;
            if (_playType == LoreCardPlayType.Defensive)
                GameController.Instance.CurrentPlayer.Data.PlayedDefensiveLoreCardThisTurn = false;

            CardComplete(null);
        }
        else
        {
            if (_playType == LoreCardPlayType.Defensive)
                GameUIManager.Instance.NotificationArea.TextNotification.ShowText(Localization.Get("UI_GameNotification_EnemyDefensiveLoreCard"));
            else
                GameUIManager.Instance.NotificationArea.LoreNotification.Show(this, Localization.Get("UI_GameNotification_EnemyLoreCard"), castingPlayer == GameController.Instance.LocalPlayer, castingPlayer.Data.Faction, true);
        }

        // Both branches end with a one-second hold.
        yield return new WaitForSeconds(1.0f);
    }

    /// <summary>
    /// Rejects a null unit and any unit whose data marks it dead.
    /// </summary>
    public virtual bool CanBePlayedOnUnit( UnitController target )
    {
        return target != null && !target.UnitData.IsDead;
    }

    /// <summary>
    /// In pass-and-play missions only the particle visuals are removed; the modifiers stay in
    /// effect.
    /// </summary>
    protected void HidePassiveEffectsForPassAndPlay()
    {
        GameController gameController = GameController.Instance;
        if(gameController != null &&
            gameController.CurrentMission != null &&
            gameController.CurrentMission.IsPassAndPlay)
        {
            RemoveAllVisuals();
        }
    }
}
