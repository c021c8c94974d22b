using UnityEngine;
using System.Collections;

/// <summary>
/// One player's entry on the victory screen: name, points and a tinted score fill.
/// </summary>
public class GameUIVictoryPlayer : MonoBehaviour {

    public UISprite SpriteFill;
    public UILabel LblPts;
    public UILabel LblName;

    public GameUILoreShieldSprite DefensiveLore;

    private PlayerController _model;

    /// <summary>
    /// Gets the player controller model.
    /// </summary>
    /// <value>The model.</value>
    public PlayerController Model {
        get {return _model;}
    }

    
    public void ShowLore() {
        this.DefensiveLore.Show();
    }

    public void HideLore() {
        this.DefensiveLore.Hide();
    }

    /// <summary>
    /// Loads the given player into this ui object.
    /// </summary>
    /// <param name="player">Player.</param>
    /// <param name="score">Score.</param>
    public void LoadPlayer(PlayerController player, int score){
        _model = player;
        LblName.text = player.Data.PlayerName.ToLower();
        SetPoints(score);
        SpriteFill.color = player.Data.TintColor;
    }

    /// <summary>
    /// Sets the points.
    /// </summary>
    /// <param name="cur">Current points.</param>
    public void SetPoints(int cur) {
        LblPts.text = cur.ToString();
    }

    /// <summary>
    /// Sets the fill.
    /// </summary>
    /// <param name="per">Per.</param>
    public void SetFill(float per){
        // Maps the percentage onto a quarter of the sprite and caps it there. For example, per 0.6
        // gives a fill of 0.15, and per 1.0 or more gives 0.25.
        SpriteFill.fillAmount = Mathf.Min(0.25f, per/4f);
    }

    /// <summary>
    /// Coroutines the animate to percent.
    /// </summary>
    /// <returns>The animate to percent.</returns>
    /// <param name="newFillPercent">New fill percent.</param>
    /// <param name="duration">Duration.</param>
    public IEnumerator CoroutineAnimateToPercent(float newFillPercent, float duration) {
        float fillPer = Mathf.Min(0.25f, newFillPercent / 4f);
        if (duration <= 0f) {
            SpriteFill.fillAmount = fillPer;
            yield break;
        }

        float startFill = SpriteFill.fillAmount;
        float timeStart = Time.time;
        float animPer = (Time.time - timeStart) / duration;
        while(animPer < 1f) {
            this.SpriteFill.fillAmount = startFill + (fillPer - startFill) * animPer;
            yield return null;
            animPer = (Time.time - timeStart) / duration;
        }

        this.SpriteFill.fillAmount = fillPer;

    }

    public IEnumerator CoroutineAnimateActive() {
        yield return null;
    }


}
