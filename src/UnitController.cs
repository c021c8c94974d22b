using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// Base class for all units in game
/// </summary>
[RequireComponent( typeof( UnitAudio ) )]
[RequireComponent( typeof( Interactable ) )]
[RequireComponent( typeof( UnitData ) )]
public class UnitController : MonoBehaviour, IModifierTarget
{
    #region Events

    // Notifies if the unit is in the selected state
    public event Action<bool> SelectionChanged = a => { };

    // Notifies when the modifiers have changed
    public event Action<IModifierTarget> ModifiersChanged = a => { };

    // Notifies when the modifiers have changed
    public event Action<IModifierTarget, ModifierBase> ModifierWasAdded = (a, b) => { };

    // Notifies when the modifiers have changed
    public event Action<IModifierTarget, ModifierBase> ModifierWillBeRemoved = (a, b) => { };

    // Notify Subscribers when it's retreating (after successful attack)
    public event Action<UnitController> UnitRetreating = a => { };

    // Notify Subscriber's when their current base health changes
    public event Action<UnitController> UnitHealthChanged = a => { };

    // Fires off when attempting to fight an enemy unit, passes both units in order of (attacker, defender)
    public event Action<UnitController, UnitController> UnitCombatAttackerBegin = (a, b) => { };

    // Happens when combat is completely finisehd
    public event Action<UnitController> UnitCombatDone = a => { };

    // Notify Subscriber's after the unit has moved
    public event Action<UnitController> UnitHasMoved = a => { };

    // Notify Subscribers when it is about to be destroyed
    public event Action<UnitController> UnitWillBeDestroyed = a => { };
    #endregion

    #region Fields

    // What tag all genericUnit objects have
    public static string kTag = "Unit";

    // All units have this
    private const string kUnitElement = "Unit";

    // Unique identifier for a unit instance
    private const string kUnitIDElement = "UID";

    // Save current hex
    private const string kCurrentHexElement = "CurrentHex";

    // Save the turn start hex
    private const string kTurnStartHexElement = "TurnStartHex";

    // Id used to keep units in a given deterministic order
    private static uint _unitIDGenerator = 1;

    // Temporary offset so X is never 0 upon creation and save
    public int StartX = -1;   // Map editing

    // Temporary offset so Y is never 0 upon creation and save
    public int StartY = -1;   // Map editing

    // If a unit had no orders last phase from a player, increment this so it doesn't go on standby
    public uint TurnsWithoutOrder;

    // Reference to the unit view
    public UnitViewBase UnitView;

    // Reference to the unit data
    [SerializedData] public UnitData UnitData;

    // Audio for the unit
    public UnitAudio UnitSounds;

    // The current hex the unit occupies.
    [SerializedData] public HexController CurrentHex;

    // The hex the unit occupied at the beginning of the turn
    [SerializedData] public HexController TurnStartHex;

    // Hex unit was on before combat (only use when in combat!!)
    public HexController CombatStartHex;

    // Effect played on spawn
    private EffectBase _spawnEffect;

    // Mark unit as being destroyed
    private bool _isDestroying;

    // Member variable for the UID property.
    private uint _uid;

    #endregion

    #region Properties

    /// <summary>
    /// Every unit in the game should have this set.
    /// </summary>
    public UInt32 UID
    {
        get { return _uid; }
        set
        {
            // A UID can be set only once; any later assignment is logged and ignored, so a unit
            // keeps the first id it was given, whether from CreateUnit or from the network object
            // in Start.
            if ( _uid != 0 )
            {
                ConsoleNGUI.Log( string.Format( "Trying to overwrite a preassigned UID. Current: {0}, NewValue: {1}", _uid, value ) );
                return;
            }

            // Set the unit ID. It can only be set once.
            _uid = value;

            // Make it clear which UID maps to this game object.
            gameObject.name = UnitData.UnitID + "(" + _uid + ")";
        }
    }

    /// <summary>
    /// Gets a value indicating whether this unit has at least one motion remaining.
    /// </summary>
    /// <value>True when the unit has at least one motion remaining.</value>
    public bool CanMove()
    {
        // A unit can move if it is activated or has mobility, but HasMobility itself needs
        // activation too, so in practice activation is required.
        return ( IsActivated || HasMobility ) && !UnitData.IsDead && GetMovementValue() > 0;
    }

    /// <summary>
    /// Gets a value indicating whether this can make another attack.
    /// </summary>
    /// <value>True when this unit has not attacked yet and can attack.</value>
    public bool CanAttack( bool requiresActivation )
    {
        return !UnitData.IsNPC && !UnitData.IsDead && !this.HasModifier<ModifierCombatNoAttack>() && (!requiresActivation || GetRemainingAttacks() > 0);
    }
    public bool CanAttack()
    {
        return CanAttack( true );
    }
    /// <summary>
    /// Gets a value indicating whether this can make another counter attack.
    /// Units can make unlimited counter attacks
    /// </summary>
    /// <value>True when the unit is still alive.</value>
    public bool CanCounterAttack()
    {
        // Counter attacks are only possible while the unit is not activated, and there is no limit
        // on how many it can make.
        return !UnitData.IsDead && !IsActivated;
    }
    /// <summary>
    /// Gets a value indicating whether this instance is activated.
    /// </summary>
    /// <value>True when it is activated.</value>
    [SerializedData] public bool IsActivated
    {
        get { return Activation != null; }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is destroying.
    /// </summary>
    /// <value>True when the unit is being destroyed.</value>
    public bool IsDestroying
    {
        get { return _isDestroying; }
        set { _isDestroying = value; }
    }

    /// <summary>
    /// Returns the UnitActivation component or null when not found.
    /// </summary>
    /// <value>The UnitActivation.</value>
    public UnitActivation Activation
    {
        get { return GetComponent<UnitActivation>(); }
    }

    /// <summary>
    /// Gets a value indicating whether this unit is "massive".
    /// </summary>
    /// <value>True when this unit has the massive ability.</value>
    public bool IsMassive
    {
        get { return this.HasModifier<ModifierMassive>(); }
    }

    /// <summary>
    /// Gets a value indicating whether this can pursue after a successful attack.
    /// </summary>
    /// <value>True when this unit can pursue.</value>
    public bool CanPursue
    {
        get { return this.HasModifier<ModifierCombatPursue>(); }
    }

    /// <summary>
    /// Returns true if this unit is currently weak
    /// </summary>
    public bool IsWeak
    {
        get
        {
            UnitAbilityWeakens component = GetComponent<UnitAbilityWeakens>();
            return component != null && component.IsEnabled;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this unit has mobility to move during the combat phase.
    /// </summary>
    /// <value>True when this unit has mobility.</value>
    public bool HasMobility
    {
        get
        {
            if ( IsActivated )
            {
                HashSet<ModifierMobility> mods = this.GetModifiers<ModifierMobility>();
                return mods != null && mods.Count > 0;
            }
            return false;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is flying.
    /// </summary>
    /// <value>True when this instance is flying.</value>
    public bool IsFlying
    {
        get
        {
            return this.HasComponent<UnitAbilityFlying>();
        }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is moving.
    /// </summary>
    /// <value>True when we have the UnitView moving as a single step.</value>
    public bool IsMoving
    {
        get { return UnitView.IsMoving; }
    }

    /// <summary>
    /// Indicates flags units ignore with their combat attacks
    /// </summary>
    public LineOfSightFlags LineOfSightIgnoreFlags
    {
        get
        {
            LineOfSightFlags ignoreFlags = LineOfSightFlags.None;
            ModifierIgnoreLineOfSight[] mods = GetComponents<ModifierIgnoreLineOfSight>();
            foreach ( ModifierIgnoreLineOfSight mod in mods )
            {
                ignoreFlags |= mod.IgnoreFlags;
            }
            return ignoreFlags;
        }
    }

    #endregion

    #region Unity

    // Use this for initialization
    private void Start()
    {
        // If we have a TNObject, copy it's uid so we are in sync on the netwok
        if ( NetworkController.IsNetGameConnected && _uid == 0 )
        {
            TNObject tnObj = GetComponent<TNObject>();
            if ( tnObj != null )
            {
                UID = tnObj.uid;
            }
        }
    }

    private void Awake()
    {
        UnitManager.AddUnit(this);
    }

    private void OnDestroy()
    {
        if ( _spawnEffect != null )
        {
            Destroy( _spawnEffect.gameObject );
        }

        _isDestroying = true;
    }

    #endregion

    #region Core Methods

    /// <summary>
    /// Used to give the unit the required info from its limbo state.
    /// NOTE: We wait until we are instantiated in game before allowing this info, 
    public void Initialize( HexController startHex, int playerId )
    {
        this.UnitData.PlayerID = playerId;

        // Double check that we had an assigned hex
        if ( startHex.Data.CurrentUnit != null )
        {
            DebugBehaviour.LogWarning( "Trying to initialize a unit to an occupied hex: " + startHex );
        }

        // Set the unit's position to the desired hex, allow it to sync the HexData and Hex to the unit
        SyncToHex( startHex );

        // Set TurnStartHex if it hasn't been set yet
        if ( TurnStartHex == null ) TurnStartHex = startHex;

        // Fire off data changed events, ability, want to treat this as if the unit had moved from an off grid position
        UnitHasMoved( this );

        // Move the unit to the hex 
        transform.position = startHex.transform.position;

        // This needs to initialize based on the hex ie: half way point is facing north, north is facing south
        bool unitShouldFaceNorth = false;
        MissionHexDeployable deployableHex = startHex.GetComponent<MissionHexDeployable>();
        if ( deployableHex != null && deployableHex.DeployingUnitDirection != MissionHexDeployable.DeployUnitFacingDirection.Default )
        {
            unitShouldFaceNorth = ( deployableHex.DeployingUnitDirection == MissionHexDeployable.DeployUnitFacingDirection.North );
        }
        else
        {
            int coordinateZ = startHex.Data.CoordinateZ;
            // Units on the middle row of the board face a random direction. Units below the middle
            // row face north, and units above it are turned 180 degrees.
            int halfPoint = HexBoard.Height / 2;
            if ( coordinateZ == halfPoint )
            {
                unitShouldFaceNorth = ( FENVIBEXRandom.RandomBool() );
            }
            else
            {
                unitShouldFaceNorth = ( coordinateZ < halfPoint );
            }
        }

        if ( !unitShouldFaceNorth )
            transform.localRotation = Quaternion.Euler( 0, 180, 0 );
    }

    public void Kill()
    {
        // Send tracking data
        TestFlightSDK.Log( "Unit Killed: " + UnitData.UnitID );

        UnitData.CurrentHP = 0;

        // Update game controller
        PlayerController owningPlayer = GameController.Instance.GetPlayerForID( UnitData.PlayerID );
        if ( owningPlayer != null )
        {
            owningPlayer.AddPlayerCasualty( this );
        }

        RemoveFromPlay();
    }

    /// <summary>
    /// Completely removes the unit from the game, should be used instead
    /// of Destroy whenever a unit can no longer be interacted with, at the end of the game or in other weird circumstances
    /// </summary>
    public void RemoveFromPlay()
    {
        // Unhooking clears this unit from its hexes and drops every event subscriber except
        // UnitWillBeDestroyed, which is fired separately below.
        UnhookUnit();

        StopAllCoroutines();

        // Can be alive in other places, but should clear out unit manager if explicity removed
        UnitManager.RemoveUnit(this);

        // Fire off the event last, can't guarantee that when it's fired off that the game object won't be null
        if ( UnitWillBeDestroyed != null )
        {
            UnitWillBeDestroyed( this );
            // The event is nulled after firing so that a second RemoveFromPlay call cannot notify
            // listeners twice.
            UnitWillBeDestroyed = null;
        }

        // To make this play noce with networking, not fully destroying the unit here, so the TN object
        // doesn't disappear. Instead we'll wait until the end of the frame before removing all modifiers, reverting abilities
        // done mainly to ensure ALL events have fired off that use this unit before we destroy it's components
        PersistentGameObject.Instance.StartCoroutine(CoroutineClearModifiers());
    }

    private void UnhookUnit()
    {
        // First remove all references to units
        if ( TurnStartHex != null && TurnStartHex.Data.CurrentUnit == this ) TurnStartHex.Data.CurrentUnit = null;
        if ( CurrentHex != null && CurrentHex.Data.CurrentUnit == this ) CurrentHex.Data.CurrentUnit = null;

        // Turn off visibility right now
        UnitView.collider.enabled = false;

        // Null out all event references
        NullEvents();

        CurrentHex = null;
        TurnStartHex = null;
    }

    IEnumerator CoroutineClearModifiers()
    {
        // 1. Completely remove all effects the unit has/had
        UnitAbilityBase[] abilities = GetComponents<UnitAbilityBase>();
        if ( abilities != null )
        {
            for ( int i = 0; i < abilities.Length; ++i )
            {
                if ( abilities[ i ] != null )
                {
                    Destroy( abilities[ i ] );
                }
            }
            yield return null;
        }

        ModifierBase[] modifiers = GetComponents<ModifierBase>();
        if ( modifiers != null )
        {
            for ( int i = 0; i < modifiers.Length; ++i )
            {
                if ( modifiers[ i ] != null )
                {
                    Destroy( modifiers[ i ] );
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Activates the unit by adding an <see cref="UnitActivation">UnitActivation</see> component.
    /// It also sets its owner.
    /// </summary>
    public void ActivateUnit()
    {
        UnitActivation activation = GetComponent<UnitActivation>();
        if ( activation == null )
        {
            activation = gameObject.AddComponent<UnitActivation>();
        }
        activation.Owner = GameController.Instance.GetPlayerForID( UnitData.PlayerID );
    }

    /// <summary>
    /// Deactivates the unit. removing the <see cref="UnitActivation">UnitActivation</see> component.
    /// </summary>
    public void DeactivateUnit()
    {
        UnitActivation activation = GetComponent<UnitActivation>();
        if ( activation != null )
        {
            Destroy( activation );
        }
    }

    public void SetUnitSelected( bool isSelected )
    {
        // Lets people know when we are selected
        if( SelectionChanged != null ) SelectionChanged(isSelected);
    }

    /// <summary>
    /// Syncs the unit to the give hex, do not directly change the CurrentHex property without calling this.
    public void SyncToHex( HexController hex )
    {
        // Are these already sync'ed?
        if ( CurrentHex == hex )
        {
            return;
        }

        // Clean up the old link
        if ( CurrentHex != null )
        {
            CurrentHex.Data.CurrentUnit = null;
        }

        // Set this one
        CurrentHex = hex;
        hex.Data.CurrentUnit = this;
    }

    #endregion

    #region Range and Combat Methodss

    public int GetAttackRange( CombatResults combat )
    {
        int range = UnitData.AttackRadius;

        ModifierCombatRange[] mods = this.GetModifiersFast<ModifierCombatRange>();
        if ( mods != null )
        {
            for ( int i = 0; i < mods.Length; ++i )
            {
                if ( mods[ i ] != null && mods[ i ].WillHaveImpactOnCombat( combat ) && mods[ i ].IsOffensive() )
                {
                    range += mods[ i ].DeltaRange;
                }
            }
        }

        return Math.Max( 0, range );
    }

    /// <summary>
    /// Set the maximum number of dice the unit will roll.
    /// (Multiple powers could modify this, in which case, it will go to the one with the strictest limit)
    /// </summary>
    /// <returns>The maximum number of dice rolled when this is the attacker.</returns>
    public int GetMaxCombatValue( CombatResults combat = null, bool includeHidden = true )
    {
        bool bBuffed, bDebuffed;
        return GetAttackValueWithBuffFlags( combat, out bBuffed, out bDebuffed, includeHidden );
    }

    /// <summary>
    /// Order matters here. Max-dice caps from this unit and then from the defender are applied
    /// first, each one only ever lowering the value. Die-quantity deltas are added after that, so a
    /// cap of 2 followed by a +1 gives 3, not 2. Any offensive no-attack modifier returns 0
    /// straight away.
    /// </summary>
    public int GetAttackValueWithBuffFlags( CombatResults combat, out bool hasBuffs, out bool hasDebuffs, bool includeHidden = true )
    {
        UnitController defender = combat == null ? null : combat.Defender;

        int maxDice = UnitData.CombatValue;
        hasBuffs = false;
        hasDebuffs = false;

        // Getting No Attack flags - won't be cached since it should be super rare
        ModifierCombatNoAttack[] noAttackMods = this.GetModifiersFast<ModifierCombatNoAttack>();
        if ( noAttackMods != null && noAttackMods.Length > 0 )
        {
            ModifierCombatNoAttack noAttackMod = null;
            for ( int i = 0; i < noAttackMods.Length; ++i )
            {
                noAttackMod = noAttackMods[ i ];
                if ( noAttackMod != null && noAttackMod.IsOffensive() )
                {
                    return 0;
                }
            }
        }

        // First the bonus/penalties from max dice
        ModifierCombatDieMax[] dieMaxMods = this.GetModifiersFast<ModifierCombatDieMax>();
        if ( dieMaxMods != null )
        {
            foreach ( ModifierCombatDieMax dieMod in dieMaxMods )
            {
                if ( dieMod == null )
                {
                    continue;
                }

                // A cap counts as a debuff only when it is below the unit's base CombatValue. A
                // cap that merely undercuts an earlier, lower limit still lowers maxDice.
                if ( dieMod.WillHaveImpactOnCombat( combat ) && dieMod.IsOffensive() && dieMod.MaxDice < maxDice )
                {
                    if ( dieMod.MaxDice < UnitData.CombatValue )
                    {
                        hasDebuffs = true;
                    }
                    maxDice = dieMod.MaxDice;
                }
            }
        }

        if ( defender != null )
        {
            ModifierCombatDieMax[] defDieMaxMods = defender.GetModifiersFast<ModifierCombatDieMax>();
            if ( defDieMaxMods != null )
            {
                foreach ( ModifierCombatDieMax dieMod in defDieMaxMods )
                {
                    if ( dieMod == null )
                    {
                        continue;
                    }

                    if ( dieMod.WillHaveImpactOnCombat( combat ) && dieMod.IsDefensive() && dieMod.MaxDice < maxDice )
                    {
                        // The defender's caps are compared against the defender's own base
                        // CombatValue, not the attacker's, when deciding whether to flag a debuff.
                        if ( dieMod.MaxDice < defender.UnitData.CombatValue )
                        {
                            hasDebuffs = true;
                        }
                        maxDice = dieMod.MaxDice;
                    }
                }
            }
        }

        ModifierCombatDieQuantity[] dieQuantityMods = this.GetModifiersFast<ModifierCombatDieQuantity>();
        if ( dieQuantityMods != null )
        {
            foreach ( ModifierCombatDieQuantity dieMod in dieQuantityMods )
            {
                // Hidden quantity modifiers are skipped only when includeHidden is false, which
                // lets a display show dice without hidden effects.
                if ( dieMod == null || ( dieMod.IsHidden && !includeHidden ) ) continue;

                if ( dieMod.WillHaveImpactOnCombat( combat ) && dieMod.IsOffensive() )
                {
                    if ( dieMod.RawDiceDelta < 0 )
                    {
                        hasDebuffs = true;
                    }
                    else if ( dieMod.RawDiceDelta > 0 )
                    {
                        hasBuffs = true;
                    }
                    maxDice += dieMod.RawDiceDelta;
                }
            }
        }

        if ( defender != null )
        {
            ModifierCombatDieQuantity[] defDieQuantityMods = defender.GetModifiersFast<ModifierCombatDieQuantity>();
            if ( defDieQuantityMods != null )
            {
                foreach ( ModifierCombatDieQuantity dieMod in defDieQuantityMods )
                {
                    if ( dieMod == null || ( dieMod.IsHidden && !includeHidden ) ) continue;

                    if ( dieMod.WillHaveImpactOnCombat( combat ) && dieMod.IsDefensive() )
                    {
                        if ( dieMod.RawDiceDelta < 0 )
                        {
                            hasDebuffs = true;
                        }
                        else if ( dieMod.RawDiceDelta > 0 )
                        {
                            hasBuffs = true;
                        }
                        maxDice += dieMod.RawDiceDelta;
                    }
                }
            }
        }

        // Negative deltas could push the total below zero, so the result is clamped to 0.
        return Mathf.Max( maxDice, 0 );
    }

    public Dictionary<DieResult, float> GetCombatDieSymbolPercentages()
    {
        Dictionary<DieResult, float> buffsPerSymbols = null;
        return GetCombatDieSymbolPercentages( out buffsPerSymbols );
    }

    /// <summary>
    /// Base odds for each face are: hit 1/6 for ranged units or 1/3 for melee, heroic 1/6 only with
    /// ModifierCombatHeroicAbility, lore 1/6 and morale 1/6. Miss takes whatever is left. A melee
    /// unit without heroic ends up with miss = 1 - 2/3 = 1/3.
    /// </summary>
    public Dictionary<DieResult, float> GetCombatDieSymbolPercentages( out Dictionary<DieResult, float> buffPercentages )
    {
        Dictionary<DieResult, float> symbolPercentages = new Dictionary<DieResult, float>();
        buffPercentages = new Dictionary<DieResult, float>();

        float percentageSum = 0;
        if ( UnitData.IsRanged )
        {
            symbolPercentages.Add( DieResult.Hit, 1f / 6f );
            percentageSum += 1f / 6f;
        }
        else
        {
            symbolPercentages.Add( DieResult.Hit, 1f / 3f );
            percentageSum += 1f / 3f;
        }

        if ( this.HasModifier<ModifierCombatHeroicAbility>() )
        {
            symbolPercentages.Add( DieResult.Heroic, 1f / 6f );
            percentageSum += symbolPercentages[ DieResult.Heroic ];
        }

        symbolPercentages.Add( DieResult.Lore, 1f / 6f );
        percentageSum += symbolPercentages[ DieResult.Lore ];

        symbolPercentages.Add( DieResult.Morale, 1f / 6f );
        percentageSum += symbolPercentages[ DieResult.Morale ];

        ModifierCombatResultPercent[] percentageModifiers = this.GetModifiersFast<ModifierCombatResultPercent>();
        if ( percentageModifiers != null )
        {
            foreach ( ModifierCombatResultPercent modifier in percentageModifiers )
            {
                if ( modifier == null )
                {
                    continue;
                }

                // Modifiers apply only to symbols that already exist, so a heroic modifier on a
                // unit without the heroic ability has no effect. Every gain recorded in
                // buffPercentages is mirrored as a loss on Miss.
                if ( symbolPercentages.ContainsKey( modifier.Symbol ) )
                {
                    symbolPercentages[ modifier.Symbol ] += modifier.DeltaPercent;
                    percentageSum += modifier.DeltaPercent;

                    if ( !buffPercentages.ContainsKey( modifier.Symbol ) )
                    {
                        buffPercentages.Add( modifier.Symbol, 0 );
                    }
                    buffPercentages[ modifier.Symbol ] += modifier.DeltaPercent;

                    if ( !buffPercentages.ContainsKey( DieResult.Miss ) )
                    {
                        buffPercentages.Add( DieResult.Miss, 0 );
                    }
                    buffPercentages[ DieResult.Miss ] += -modifier.DeltaPercent;
                }
            }
        }

        // When the faces add up to more than 1, every face is scaled down proportionally and Miss
        // is never added. For example, a sum of 1.2 scales each face by 1/1.2.
        if ( percentageSum > 1.0 )
        {
            float scalePercentagesBy = 1f / percentageSum;

            foreach ( DieResult symbol in symbolPercentages.Keys.ToList() )
            {
                symbolPercentages[ symbol ] *= scalePercentagesBy;
            }
        }
        else
        {
            symbolPercentages.Add( DieResult.Miss, 1 - percentageSum );
        }

        return symbolPercentages;
    }

    public bool CanOccupy( HexController hex )
    {
        if ( hex == null ) return false;
        // Friendly units are okay. Typically a Player's own turn there will only be one Player's units.
        return hex.CanUnitOccupy(this);
    }

    /// <summary>
    /// This overload always waits for the view's damage callback before finishing.
    /// </summary>
    public IEnumerator CoroutineApplyDamage( int deltaHP )
    {
        return CoroutineApplyDamage( deltaHP, true, false );
    }

    public IEnumerator CoroutineApplyDamageOutOfCombat( int deltaHP )
    {
        // Get the effects to display before killing off the unit 
        List<UnitSingleEffectsSpawn> hitUnits = DamageLogic.GetEffectSpawnForDamage( this, deltaHP );
        // Display before killing so the feedback shows over the missing unit
        if ( hitUnits != null )
        {
            for ( int i = 0; i < hitUnits.Count; ++i )
            {
                hitUnits[ i ].SpawnHitParticles();
            }
        }

        // Damage is applied and animated first, and only then is a dead unit killed, so the hit
        // particles and the fade play before the unit is removed.
        yield return StartCoroutine( CoroutineApplyDamage( deltaHP, true, true ) );

        // Make sure the unit is faded out 
        yield return StartCoroutine( UnitView.CoroutineHideDeadUnits() );

        // Kill after effects are done playing just to make sure it is never null referenced during this child's execution
        if ( UnitData.IsDead )
        {
            Kill();
            yield return null;
        }
        // Need to re-organize approptiately after the kill which is fired off synchronously above
        else
        {
            StartCoroutine( UnitView.CoroutineOrganizeFormation() );
        }
    }

    public IEnumerator CoroutineApplyDamage( int deltaHP, bool animate, bool waitFlag )
    {
        // Don't care about healing, and don't bother if dead
        if ( deltaHP >= 0 || UnitData.IsDead ) yield break;

        UnitData.ModifyHP( deltaHP );

        // Let any dependencies know that we have taken damage so things like UI are updated
        UnitHealthChanged( this );

        // Let the unit view do it's thing
        UnitView.ApplyDamage( deltaHP, animate, () => waitFlag = false );

        // Wait for the damage to occur
        while ( waitFlag )
        {
            yield return null;
        }
    }

    public IEnumerator CoroutineHealUnit( int deltaHP, bool animate = true )
    {
        // Don't heal if we don't need it, or if we are dead
        if ( deltaHP == 0 || UnitData.CurrentHP == UnitData.MaxHP || UnitData.IsDead ) yield break;

        UnitData.ModifyHP( deltaHP );

        // Let any dependencies know that we have taken damage so things like UI are updated
        UnitHealthChanged( this );

        yield return StartCoroutine( UnitView.CoroutineHeal( deltaHP,animate ) );
    }

    #endregion

    #region Movement Methods
    /// <summary>
    /// Moves the unit with the given path in a single motion. Allows for serial movement of multiple units
    /// with the same path
    /// </summary>
    /// <returns></returns>
    /// <param name="movePath">Move path.</param>
    public IEnumerator CoroutineMoveUnit( List<AStarNode> movePath )
    {
        if ( movePath == null || movePath.Count == 0 )
        {
            yield break;
        }

        if ( UnitSounds != null )
        {
            AudioController.Play( UnitSounds.HookUnitConfirm );
        }

        // Same node..we are good
        if ( movePath.Count == 1 && movePath[ 0 ] == CurrentHex.Node )
        {
            yield break;
        }

        HexController destinationHex = movePath[ movePath.Count - 1 ].GetComponent<HexController>();
        if ( destinationHex == null )
        {
            DebugBehaviour.LogWarning( "Destination Hex is null" );
            yield break;
        }
        bool overrodeMovement = false;
        ModifierMovement[] movementOverrides =  this.GetModifiersFast<ModifierMovement>();
        if ( movementOverrides != null )
        {
            for(int i = 0; i < movementOverrides.Length; i++)
            {
                if ( movementOverrides[i] == null )
                {
                    continue;
                }

                // The first modifier whose override applies replaces the normal path walk. The
                // unit is then synced to the destination and UnitHasMoved fires exactly once.
                if ( movementOverrides[i].OverridesMovement( CurrentHex, destinationHex ) )
                {
                    yield return StartCoroutine( movementOverrides[i].CoroutineShowMovement( this, destinationHex ) );
                    overrodeMovement = true;

                    // Sync it and be done, fire off the signal the unit has moved
                    SyncToHex( destinationHex );
                    UnitHasMoved( this );
                    break;
                }
            }
        }

        if ( !overrodeMovement )
        {
            // Move the unit along the path
            if ( UnitSounds != null )
            {
                AudioController.Play( UnitSounds.HookMovement, true );
            }

            yield return StartCoroutine( CoroutineMoveUnitRaw( movePath ) );

            if ( UnitSounds != null )
            {
                AudioController.Stop( UnitSounds.HookMovement );
            }
        }

        // Trigger any completed movement effects
        Component[] moveDoneEffects = destinationHex.GetComponents( typeof( ITerrainEnteredEffect ) );
        for ( int i = 0; i < moveDoneEffects.Length; ++i )
        {
            ITerrainEnteredEffect effectToDisplay = moveDoneEffects[ i ] as ITerrainEnteredEffect;
            if ( effectToDisplay != null )
            {
                // Terrain-entered effects run on PersistentGameObject, so they can keep going even
                // if this unit is removed by its own effect.
                yield return PersistentGameObject.Instance.StartCoroutine( effectToDisplay.CoroutineUnitCompletedEnter( this ) );
            }
        }

        while ( UnitView.IsMoving )
        {
            yield return null;
        }
    }

    public IEnumerator CoroutineMoveUnitRaw( List<AStarNode> movePath )
    {
        if ( movePath == null || movePath.Count == 0 )
        {
            yield break;
        }

        HexController destinationHex = movePath[ movePath.Count - 1 ].GetComponent<HexController>();
        if ( destinationHex == null )
        {
            yield break;
        }

        bool waitFlag = true;
        UnitSingleAnimController.UnitAnimationState animToUse = UnitView.DefaultRunAnimation;
        // Hex data is synced and UnitHasMoved fires as soon as the view starts moving, before the
        // animation ends. Listeners therefore see the destination while the unit is still visually
        // travelling.
        UnitView.MoveTo( movePath, () => waitFlag = false, animToUse );

        // Sync it and be done, fire off the signal the unit has moved
        SyncToHex( destinationHex );
        UnitHasMoved( this );

        while ( waitFlag )
        {
            yield return null;
        }
    }

    [Obsolete( "Method is deprecated, please use CoroutineMoveUnitNew" )]
    public IEnumerator CoroutineMoveUnit( List<AStarNode> movePath, UnitSingleAnimController.UnitAnimationState animToUse )
    {
        if ( movePath == null || movePath.Count == 0 )
        {
            yield break;
        }


        AudioController.Play( UnitSounds.HookUnitConfirm );

        // Don't animate if it's the same
        bool waitFlag = true;
        if ( movePath.Count == 1 && movePath[ 0 ] == CurrentHex.GetComponent<AStarNode>() )
        {
            // Same node..we are good
        }
        else
        {
            // Move the unit along the path
            if ( UnitSounds != null )
            {
                AudioController.Play( UnitSounds.HookMovement, true );
            }
            UnitView.MoveTo( movePath, () => waitFlag = false, animToUse );

            // Sync it and be done, fire off the signal the unit has moved
            HexController destinationHex = movePath[ movePath.Count - 1 ].GetComponent<HexController>();
            SyncToHex( destinationHex );
            UnitHasMoved( this );

            while ( waitFlag )
                yield return null;

            if ( UnitSounds != null )
            {
                AudioController.Stop( UnitSounds.HookMovement );
            }

            // Trigger any completed movement effects
            Component[] moveDoneEffects = destinationHex.GetComponents( typeof( ITerrainEnteredEffect ) );
            for ( int i = 0; i < moveDoneEffects.Length; ++i )
            {
                ITerrainEnteredEffect effectToDisplay = moveDoneEffects[ i ] as ITerrainEnteredEffect;
                if ( effectToDisplay != null )
                {
                    yield return PersistentGameObject.Instance.StartCoroutine( effectToDisplay.CoroutineUnitCompletedEnter( this ) );
                }
            }
        }

        yield return null;

        while ( UnitView.IsMoving )
        {
            yield return null;
        }
    }

    public void SetUnitHexPosition( HexController newPosHex )
    {
        // Set the hex and the fire off event notifications
        SyncToHex( newPosHex );
        UnitHasMoved( this );
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    #endregion

    #region Ability Management
    /// <summary>
    /// Whenever new modifiers are added, notify listeners so they can re-cache modifiers
    /// </summary>
    /// <param name="newMod"></param>
    public void ModifierAdded( ModifierBase newMod )
    {
        // Only notify if we are fully active, modifiers aren't set yet when we are first instantiated
        if ( gameObject.activeInHierarchy )
        {
            ModifierWasAdded( this, newMod );
            StartCoroutine( CoroutineWaitFrameAndFireModsChanged() );
        }
    }

    /// <summary>
    /// Event that gets fired off before units are destroyed.
    /// </summary>
    /// <param name="removedMod"></param>   // The mod that will be removed
    public void ModifierRemoved( ModifierBase removedMod )
    {
        // If we are in the middle of destroying, the mods will all be fired off, don't worry about it
        // since the unit itself will be destroyed
        if ( _isDestroying ) return;

        if ( ModifierWillBeRemoved != null ) ModifierWillBeRemoved( this, removedMod );
        // This is started on PersistentGameObject because the unit may be disabled or stopping its
        // own coroutines when a modifier is removed.
        PersistentGameObject.Instance.StartCoroutine( CoroutineWaitFrameAndFireModsChanged() );
    }

    /// <summary>
    /// Fire off a modifier changed event at the end of the frame
    /// </summary>
    /// <returns></returns>
    private IEnumerator CoroutineWaitFrameAndFireModsChanged()
    {
        // Waiting until the end of the frame lets several additions or removals within one frame
        // show up together when listeners re-read the modifiers.
        yield return new WaitForEndOfFrame();
        if ( ModifiersChanged != null ) ModifiersChanged( this );
    }
    #endregion

    #region Dynamic stat getting

    /// <summary>
    /// Gets the movement value of the unit (as if more than once we wouldn't be asking)
    /// </summary>
    public int GetMovementValue()
    {
        bool bBuffed, bDebuffed;
        return GetMovementValueWithBuffs( out bBuffed, out bDebuffed );
    }

    /// <summary>
    /// Gets the movement value of the unit (as if more than once we wouldn't be asking)
    /// </summary>
    public int GetMovementValueWithBuffs( out bool wasBuffed, out bool wasDebuffed )
    {
        int movement = UnitData.MoveRadius;
        wasBuffed = false;
        wasDebuffed = false;

        ModifierMovement[] movementOverrides = this.GetModifiersFast<ModifierMovement>();
        // Int32.MaxValue means no cap. MovementMax values below 0 mean that modifier sets no cap,
        // and the lowest non-negative cap wins after all deltas are summed. For example, base 3
        // with a +2 delta and a cap of 1 gives 1. Unlike attack values, this result is not clamped
        // at 0.
        int movementModifier = Int32.MaxValue;
        if ( movementOverrides != null )
        {
            foreach ( ModifierMovement modifier in movementOverrides )
            {
                if ( modifier == null )
                {
                    continue;
                }

                movement += modifier.MovementDelta;
                if ( modifier.MovementDelta < 0 )
                {
                    wasDebuffed = true; 
                }
                else if ( modifier.MovementDelta > 0 )
                {
                    wasBuffed = true;
                }

                // Any cap at all sets the debuff flag, even when the cap is higher than the final
                // movement.
                if ( modifier.MovementMax >= 0 )
                {
                    movementModifier = Mathf.Min( movementModifier, modifier.MovementMax );
                    wasDebuffed = true;
                }
            }
        }

        if ( movementModifier < movement )
        {
            movement = movementModifier;
        }

        return movement;
    }
    /// <summary>
    /// Returns true if this unit should ignore normal heavy terrain rules!!
    /// </summary>
    public bool CanIgnoreMovementRules()
    {
        // Check if we have a movement ignore modifier
        HashSet<ModifierMovement> movementOverrides = this.GetModifiers<ModifierMovement>();
        if ( movementOverrides != null )
        {
            foreach ( ModifierMovement modifier in movementOverrides )
            {
                if ( modifier.IgnoreMovementRules )
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Gets the number of attacks remaining.
    /// </summary>
    /// <returns>The remaining attacks.</returns>
    public int GetRemainingAttacks()
    {
        int remainingAttacks = 0;
        UnitActivation activation = GetComponent<UnitActivation>();
        if ( activation == null )
        {
            remainingAttacks = 0;
        }
        else
        {
            remainingAttacks = activation.AttacksRemaining;

            // Multi-attack deltas add to the activation's remaining attacks. A unit that is not
            // activated has 0 attacks no matter what modifiers it carries.
            HashSet<ModifierCombatMultiAttack> mods = this.GetModifiers<ModifierCombatMultiAttack>();
            if ( mods != null )
            {
                foreach ( ModifierCombatMultiAttack mod in mods )
                {
                    remainingAttacks += mod.DeltaAttacks;
                }
            }
        }

        return Mathf.Max( remainingAttacks, 0 );
    }

    #endregion

    #region Attack Methods


    /// <summary>
    /// Begins the unit attack. Notifying any layer that is listening
    /// </summary>
    /// <param name="enemy">Enemy face targeting</param>    // Unit is acting as attacker, pass it's counterpart
    public void BeginUnitAttack( UnitController enemy )
    {
        // Store the current hex as the combat starting hex (used by weakened for focused optics)
        CombatStartHex = CurrentHex;

        // The unit view will still move to where it's ATTACKING even though they are not synced to the grid yet
        UnitCombatAttackerBegin( this, enemy );
    }

    /// <summary>
    /// Once the unit has "Finished" it's combat 
    /// </summary>
    public void UnitEndedCombat()
    {
        // The whole end-of-combat cleanup is skipped when no handler is attached, including after
        // NullEvents has run.
        if ( UnitCombatDone != null )
        {
            // Fire off the event first
            UnitCombatDone( this );

            // Force a sync back to our original hex
            SyncToHex( CurrentHex );

            // Null out the start reference
            CombatStartHex = null;

            // If this guy is weak, turn on the effect now
            if ( IsWeak )
            {
                UnitAbilityWeakens weakenedAbility = GetComponent<UnitAbilityWeakens>();
                if ( weakenedAbility != null )
                {
                    weakenedAbility.DisplayWeakenedEffect();
                }
            }
        }
    }

    #endregion

    #region Utility
    /// <summary>
    /// Returns true if this unit moved THIS MOVEMENT PHASE
    /// This will not be reset when a player's turn does
    /// </summary>
    /// <returns></returns>
    public bool UnitMovedDuringMovement()
    {
        return Activation != null && Activation.MovedDuringMovementPhase;
    }

    /// <summary>
    /// Static function for unit list comparison
    /// Use Compare and not CompareTo
    /// [1, 2, 3, 10, 7, 4] becomes [1, 2, 3, 4, 7, 10]
    /// </summary>
    /// <returns></returns>
    public static Comparison<UnitController> SortListBasedOnCamera()
    {
        return CameraController.Instance.IsAltCam ? new Comparison<UnitController>( ListSortXZCoordBackwards ) : new Comparison<UnitController>( ListSortXZCoord );
    }

    public static int ListSortXZCoord( UnitController a, UnitController b )
    {
        // a will be sorted after b if 
        //    it is a NullOrDead
        //    a is sorted greater than b 
        //    and b is not null or dead
        if ( a == null || a.UnitData == null || a.UnitData.IsDead || a.CurrentHex == null )
            return 1;

        if ( b == null || b.UnitData == null || b.UnitData.IsDead || b.CurrentHex == null )
            return -1;

        if ( a.CurrentHex.Data.CoordinateX == b.CurrentHex.Data.CoordinateX )
            return a.CurrentHex.Data.CoordinateZ.CompareTo( b.CurrentHex.Data.CoordinateZ );
        
        return a.CurrentHex.Data.CoordinateX.CompareTo( b.CurrentHex.Data.CoordinateX );

    }

    public static int ListSortXZCoordBackwards( UnitController a, UnitController b )
    {
        // Negating the comparison also reverses the rule above, so invalid units sort first in the
        // backward order.
        return -ListSortXZCoord( a, b );
    }
    #endregion

    #region Utility methods
    private void NullEvents()
    {
        SelectionChanged = null;
        ModifiersChanged = null;
        ModifierWasAdded = null;
        ModifierWillBeRemoved = null;
        UnitRetreating = null;
        UnitHealthChanged = null;
        UnitCombatAttackerBegin = null;
        UnitCombatDone = null;
        UnitHasMoved = null;
        UnitCombatDone = null;
    }
    #endregion

    #region Serialization/Deserialization
    /// <summary>
    /// Serializes the unit
    /// </summary>
    public XElement Serialize()
    {
        XElement element = new XElement( kUnitElement );
        element.Add(UnitData.Serialize());
        element.Add( CurrentHex.Serialize( kCurrentHexElement ));
        element.Add( TurnStartHex.Serialize( kTurnStartHexElement ));
        if ( IsActivated )
        {
            element.Add( Activation.Serialize());
        }

        XElement statusElement = SerializeStatusModifiers();
        if ( statusElement != null )
        {
            element.Add( statusElement);
        }
        
        return element;
    }

    private XElement SerializeStatusModifiers()
    {
        HashSet<ModifierStatusBase> statusModifiers = this.GetModifiers<ModifierStatusBase>();
        if ( statusModifiers == null || statusModifiers.Count == 0 )
        {
            return null;
        }

        XElement statusModifierElements = new XElement("StatusModifiers");
        foreach ( ModifierStatusBase modifier in statusModifiers )
        {
            // Each status modifier is saved only as its type name. LoadNewUnit adds a component by
            // that name and restores no field values.
            statusModifierElements.Add( new XElement( modifier.GetType().ToString() ) );
        }

        return statusModifierElements;
    }

    /// <summary>
    /// Static funcion used to create a new unit and load it's state from
    /// the XML element. Primarily used during save/deserialization of a match
    /// </summary>
    /// <param name="unitRootElement"></param>
    public static void LoadNewUnit( XElement unitRootElement )
    {
        if ( unitRootElement == null ) return;

        XElement unitDataElement = unitRootElement.Element( "UnitData" );
        if ( unitDataElement == null ) return;

        // Get data needed to create the new unit
        byte playerId = byte.Parse( unitDataElement.Element( "PlayerID" ).Value );
        UnitData.UnitType unitType = (UnitData.UnitType)Enum.Parse( typeof( UnitData.UnitType ), unitDataElement.Element( "UnitID" ).Value );

        // Create the unit 
        UnitController unit = CreateUnit( unitType, (int)playerId );
        if ( unit == null ) return;

        // Fill the dta object
        unit.TurnStartHex = HexController.DeserializeHex( unitRootElement.Element( kTurnStartHexElement ) );
        // HP is restored by starting at MaxHP and applying the saved difference as damage without
        // animation, so damage events fire during load.
        unit.UnitData.CurrentHP = unit.UnitData.MaxHP;
        unit.UnitData.UnitID = unitType;

        // Apply status-effect Modifiers
        XElement statusModifierElements = unitRootElement.Element( "StatusModifiers" );
        if ( statusModifierElements != null )
        {
            foreach ( XElement modElement in statusModifierElements.Elements() )
            {
                unit.gameObject.AddComponent( modElement.Name.LocalName );
            }
        }

        // See how much damage we need to apply to get to the current hp
        int deltaHP = int.Parse( unitDataElement.Element( "CurrentHP" ).Value ) - unit.UnitData.MaxHP;
        if ( deltaHP < 0 )
        {
            // early firing the damage, get it in case this ends up killing the unit
            PersistentGameObject.Instance.StartCoroutine( unit.CoroutineApplyDamage( deltaHP, false, false ) );
        }

        // Get the current hex and issue the init signal
        HexController currentHex = HexController.DeserializeHex( unitRootElement.Element( kCurrentHexElement ) );
        // Initialize runs after the status modifiers and damage have been applied. TurnStartHex is
        // already set, so Initialize keeps the saved value.
        unit.Initialize( currentHex, unit.UnitData.PlayerID );

        // Reactivate it if it should be activated
        XElement activationElement = unitRootElement.Element( "Activated" );
        if (activationElement != null )
        {
            unit.ActivateUnit();
            unit.Activation.Deserialize( activationElement );
        }
    }

    /// <summary>
    /// Static function for creating a unit of the given type for the given player
    /// </summary>
    /// <param name="unitType"></param>
    /// <param name="playerId"></param>
    /// <returns></returns>
    public static UnitController CreateUnit( UnitData.UnitType unitType, int playerId )
    {
        string resourcePath = GetUnitPrefabResourcePath( unitType );
        GameObject unitPrefab = Resources.Load<GameObject>( resourcePath );
        if ( unitPrefab == null )
        {
            DebugBehaviour.LogError( "Failed to load " + unitType );
            return null;
        }
        return CreateUnit( unitPrefab, playerId );
    }

    /// <summary>
    /// Static function for creating a unit which will load the unit prefab, instantiate it 
    /// and set it's player id.
    /// This version also sets a unique UID
    /// </summary>
    /// <param name="prefab"></param>
    /// <param name="playerId"></param>
    /// <returns></returns>
    public static UnitController CreateUnit( GameObject prefab, int playerId )
    {
        if ( prefab == null )
        {
            return null;
        }

        GameObject instance = Instantiate(prefab) as GameObject;
        UnitController unit = instance.GetComponent<UnitController>();
        if ( unit == null )
        {
            DebugBehaviour.Log( "no unit controller found on gameobject" );
            Destroy( instance );
            return null;
        }

        // Set the plating id
        unit.UnitData.PlayerID = playerId;

        // Give it a unique identifier defined locally to this client.
        unit.UID = _unitIDGenerator++;

        instance.transform.parent = GameController.Instance.UnitsParentTransform;
        instance.transform.localPosition = Vector3.zero;

        return unit;
    }

    /// <summary>
    /// Gets the unit prefav resource path using only the unit type
    /// </summary>
    /// <param name="unitType"></param>
    /// <returns></returns>
    public static string GetUnitPrefabResourcePath( UnitData.UnitType unitType )
    {
        return  "Prefabs/Units/Unit_" + global::UnitData.GetResourceForUnitType( unitType );
    }
    #endregion

    #region Special Effects
    /// <summary>
    /// Adds the spawn effect.
    /// </summary>
    /// <param name="effect">Effect.</param>
    public void AddSpawnEffect( EffectBase effect, Color tintColor )
    {
        // Remove the old one if one was sent
        if ( _spawnEffect != null )
        {
            Destroy( _spawnEffect.gameObject );
        }
        
        // Store this as our current one
        _spawnEffect = effect;
        EffectColorTinter tinter = _spawnEffect.gameObject.AddComponent<EffectColorTinter>();
        tinter.TintColor = tintColor;

        // Only get turned on when we actually enter the map, otherwise it would be a phantom effect which
        // could screw up home maps etc
        _spawnEffect.gameObject.SetActive(false);
    }

    /// <summary>
    /// Fires the spawn effects
    /// </summary>
    public void FireSpawnEffects()
    {
        if ( _spawnEffect == null )
        {
            return;
        }

        _spawnEffect.gameObject.SetActive( true );
    }
    #endregion

    /// <summary>
    /// Moves the unit off of the terrain defined by startPos to endPos, but does not modify the HexData or Hex
    /// </summary>
    /// <param name="unit"></param>
    /// <param name="startPos"></param>
    /// <param name="endPos"></param>
    public static IEnumerator CoroutineMoveUnitOffGrid( UnitController unit, Vector3 startPos, Vector3 endPos )
    {
        if ( unit == null )
        {
            yield break;
        }

        float startTime = Time.time;
        float percent = 0;

        unit.UnitView.LookAt( endPos );
        unit.UnitView.SetUnitAnimation( UnitSingleAnimController.UnitAnimationState.Run,true );
        while ( percent <= 1f )
        {
            unit.transform.position = Vector3.Lerp(startPos,endPos,percent);
            yield return null;
            // The time factor of 0.25 makes the off-grid move take about 4 seconds. The loop runs
            // one frame past 1, so the final step may overshoot endPos slightly.
            percent = ((Time.time-startTime) * 0.25f);
        }

        unit.UnitView.SetUnitAnimation( UnitSingleAnimController.UnitAnimationState.Idle, true );
    }

    #region Range
    public bool CanShowRangeIndicators( HexController hex )
    {
        UnitAbilityStationaryBase[] comps = GetComponents<UnitAbilityStationaryBase>();

        if ( comps != null )
        {
            for ( int i = 0; i < comps.Length; ++i )
            {
                // If any stationary ability refuses the hex, range indicators are hidden for it.
                if ( comps[ i ] != null && !comps[ i ].ShowRangeIndicatorsForHex( hex ) )
                {
                    return false;
                }
            }
        }

        return true;
    }
    #endregion
}
