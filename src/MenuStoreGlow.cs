/*
 * Shows or hides a glow object, and optionally restyles a label to match, depending on whether the
 * expansion is unlocked and whether it was bought this session. Each of the three inspector flags
 * gives the glow state for one of those cases: unlocked before, not unlocked, or bought now.
 */
using UnityEngine;

/// <summary>
/// This component will remotely control the UI Glow effect, which can be shown in either one of two states or hidden.
/// </summary>
public class MenuStoreGlow : MonoBehaviour
{
    public GameObject Glow;
    public UILabel MyLabel; // if we should change the underlying label effects
    public bool DefaultValueWithPurchase;
    public bool DefaultValueWithoutPurchase;
    public bool ValueAfterPurchase;

    /// <summary>
    /// Only SetPurchasedThisSession sets this. At Awake it is still false, so Initialize chooses
    /// only between the two default values.
    /// </summary>
    private bool _wasPurchasedThisSession;
	
    private void Awake()
    {
        this.Initialize();
    }

    private void Initialize()
    {
        if (IAPController.UnlockedDLC1)
        {
            if (this._wasPurchasedThisSession)
            {
                this.SetupGlow(this.ValueAfterPurchase);
            }
            else
            {
                this.SetupGlow(this.DefaultValueWithPurchase);
            }
        }
        else
        {
            this.SetupGlow(this.DefaultValueWithoutPurchase);
        }
    }

    public void SetPurchasedThisSession()
    {
        this._wasPurchasedThisSession = true;
        this.SetupGlow(this.ValueAfterPurchase);
    }

    /// <summary>
    /// A visible glow gives the label a 1-pixel outline with no gradient, its color written as
    /// 0–255 components divided by 255. A hidden glow restores a 2-pixel black shadow and the
    /// gradient.
    /// </summary>
    private void SetupGlow(bool isVisible)
    {
        this.Glow.SetActive(isVisible);

        if (this.MyLabel == null)
            return;

        if (isVisible)
        {
            this.MyLabel.effectStyle = UILabel.Effect.Outline;
            this.MyLabel.effectColor = new Color(24.0f/255.0f, 95.0f/255.0f, 111.0f/255.0f);
            this.MyLabel.effectDistance = new Vector2(1.0f, 1.0f);
            this.MyLabel.applyGradient = false;
        }
        else
        {
            this.MyLabel.effectStyle = UILabel.Effect.Shadow;
            this.MyLabel.effectColor = Color.black;
            this.MyLabel.effectDistance = new Vector2(2.0f, 2.0f);
            this.MyLabel.applyGradient = true;
        }
    }
}
