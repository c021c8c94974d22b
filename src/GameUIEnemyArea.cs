/*
 * Shows the opposing player's side of the game UI on top of the shared player-area behaviour. It
 * tints a globe material, child particle colorers and lore pips with the enemy's colour, shows a
 * lore total that adds a serialized hidden amount, and plays particle-and-sound effects when lore
 * is gained or a lore power is used. LoadPlayer is the entry point: it stores the tint before the
 * pips are recoloured, then subscribes to the player's LoreHandChanged event so the pips follow
 * the lore hand afterwards. SetLoreQty and ShowNewLoreQty share _prevLoreQty.
 */
using System.Collections;
using UnityEngine;

public class GameUIEnemyArea : GameUIPlayerArea
{
    /// <summary>
    /// Colour for pips beyond the current lore hand size, a half-transparent black.
    /// </summary>
    private static Color _lorePowerPipColorMissing = new Color(0f, 0f, 0f, 0.5f);
    
    public static Color kColorLoreBlue = new Color(0.06666667f, 0.4745098f, 0.91764706f);
    public static Color kColorLoreRed = new Color(0.8392157f, 0.16470589f, 0.08627451f);

    public UILabel LblEnemyLoreQty;

    public GameUINotificationCommand CommandCardDialog;

    public ParticleSystem FxEnemyLoreGained;

    public ParticleSystem FxEnemyLorePowerUsed;

    public Material MatEnemyGlobe;

    public UISprite[] SpriteLorePowers;

    public GameObject ThinkingAnim;

    [SerializeField] private UILabel LabelWaitingForOpponent;

    public GameObject LoreGemParent;

    /// <summary>
    /// Last total written to the label, hidden lore included; ShowNewLoreQty compares against it to
    /// decide whether to play the gain effect.
    /// </summary>
    private int _prevLoreQty;

    private Color _lorePowerPipColor;

    /// <summary>
    /// Added on top of every count passed to SetLoreQty.
    /// </summary>
    [SerializeField] private int _hiddenLore;

    public int HiddenLore
    {
        get { return _hiddenLore; }
        set { _hiddenLore = value; }
    }

    private void OnDestroy()
    {
        // SetGlobeColor tints this Material, so its colour is set back to white when this area is
        // destroyed.
        if (MatEnemyGlobe != null)
        {
            MatEnemyGlobe.color = Color.white;
        }
    }

    public override void LoadPlayer(PlayerController enemyPlayer, bool loadFull, bool showPlayerName = false)
    {
        // Drops the subscription on the previously loaded player so its lore hand changes no
        // longer repaint these pips.
        if (_model != null && _model != enemyPlayer)
        {
            UnregisterPlayerEvents(_model);
        }

        base.LoadPlayer(enemyPlayer, loadFull, showPlayerName);
        // Must be stored before UpdateLoreCardCount below, which reads it to colour the filled
        // pips.
        _lorePowerPipColor = enemyPlayer.Data.TintColor;
        SetGlobeColor(enemyPlayer.Data.TintColor);
        ColorParticles(enemyPlayer.Data.TintColor);

        if (LoreGemParent != null)
        {
            // loadFull decides whether the lore gem, lore pips and lore count label are shown at
            // all.
            LoreGemParent.gameObject.SetActive(loadFull);
        }

        if (SpriteLorePowers != null)
        {
            for (int i = 0; i < SpriteLorePowers.Length; i++)
            {
                if (SpriteLorePowers[i] != null)
                {
                    SpriteLorePowers[i].gameObject.SetActive(loadFull);
                }
            }
        }

        if (LblEnemyLoreQty != null)
        {
            LblEnemyLoreQty.gameObject.SetActive(loadFull);
        }

        SetLoreQty(enemyPlayer.Data.LoreCount);
        UpdateLoreCardCount(enemyPlayer);
        // Subscribing last means the pips have already been painted once for the current hand.
        RegisterPlayerEvents(enemyPlayer);
    }

    public void SetThinkingAnimationVisible(bool isVisible, bool showWaitingLabel = false)
    {
        if (ThinkingAnim != null)
        {
            ThinkingAnim.SetActive(isVisible);
        }
    }

    public void ShowNewLoreQty(int newLore)
    {
        // The gain effect plays only for an increase and only while the area is active in the
        // hierarchy, since a coroutine can't be started on an inactive object.
        if (newLore > _prevLoreQty && gameObject.activeInHierarchy)
        {
            // Stopping by name first restarts the effect rather than running two copies at once.
            StopCoroutine("CoroutineShowLoreGainedEffect");
            StartCoroutine("CoroutineShowLoreGainedEffect");
        }

        SetLoreQty(newLore);
    }

    public void SetLoreQty(int newLore)
    {
        // Example: newLore 3 with _hiddenLore 2 stores and shows 5.
        _prevLoreQty = newLore + _hiddenLore;
        LblEnemyLoreQty.text = _prevLoreQty.ToString();
    }

    /// <summary>
    /// Public and not started in this class, so the caller has to run it with StartCoroutine. It
    /// plays the cast sound, restarts the particle system, waits until it stops and then hides it.
    /// </summary>
    public IEnumerator CoroutineShowLoreUsedEffect()
    {
        AudioController.Play(SoundHookID.UI_Lore_Cast);
        FxEnemyLorePowerUsed.gameObject.SetActive(true);
        if (FxEnemyLorePowerUsed.isPlaying)
        {
            FxEnemyLorePowerUsed.Stop();
        }

        FxEnemyLorePowerUsed.Play();
        while (FxEnemyLorePowerUsed.isPlaying)
        {
            yield return null;
        }

        FxEnemyLorePowerUsed.gameObject.SetActive(false);
    }

    private IEnumerator CoroutineShowLoreGainedEffect()
    {
        AudioController.Play(SoundHookID.UI_Enemy_GainLore);
        FxEnemyLoreGained.gameObject.SetActive(true);
        if (FxEnemyLoreGained.isPlaying)
        {
            FxEnemyLoreGained.Stop();
        }

        FxEnemyLoreGained.Play();
        // Polls once per frame; the object is hidden only after the particles finish.
        while (FxEnemyLoreGained.isPlaying)
        {
            yield return null;
        }

        FxEnemyLoreGained.gameObject.SetActive(false);
    }

    private void ColorParticles(Color tintColor)
    {
        // Inactive children are included, so effects that are switched off now are already tinted
        // when they are enabled later.
        ParticleColorer[] particleColorers = GetComponentsInChildren<ParticleColorer>(true);
        for (int i = 0; i < particleColorers.Length; i++)
        {
            particleColorers[i].TintColor = tintColor;
        }
    }

    private void UpdateLoreCardCount(PlayerController player)
    {
        int loreQty = player.GetLoreHandQty();
        // Example: a hand of 2 lore with 4 pips tints pips 0 and 1 and dims pips 2 and 3; a hand
        // larger than the pip count tints them all.
        for (int i = 0; i < SpriteLorePowers.Length; i++)
        {
            if (i >= loreQty)
            {
                SpriteLorePowers[i].color = _lorePowerPipColorMissing;
            }
            else
            {
                SpriteLorePowers[i].color = _lorePowerPipColor;
            }
        }
    }

    private void RegisterPlayerEvents(PlayerController player)
    {
        // Removing a handler that isn't subscribed does nothing in C#, so this leaves exactly one
        // subscription even when the same player is loaded again.
        UnregisterPlayerEvents(player);
        player.LoreHandChanged += UpdateLoreCardCount;
    }

    private void UnregisterPlayerEvents(PlayerController player)
    {
        player.LoreHandChanged -= UpdateLoreCardCount;
    }

    private void SetGlobeColor(Color32 tintColor)
    {
        MatEnemyGlobe.color = tintColor;
    }
}
