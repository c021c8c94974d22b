/*
 * Shows an instruction text with an optional glow effect, and registers itself as the game UI
 * manager's active dialog while it is shown.
 */
using UnityEngine;

public class GameUIGenericDialog : MonoBehaviour, IGameDialog
{
    public UILabel lblInstructions;
    public ParticleSystem EffectGlow;

    public void SetInstructions(string instructions, bool withGlow)
    {
        EffectGlow.gameObject.SetActive(withGlow);
        lblInstructions.text = instructions;
    }

    public void ShowDialog()
    {
        gameObject.SetActive(true);
        GameUIManager.Instance.ActiveDialog = this;
    }
    public void HideDialog()
    {
        gameObject.SetActive(false);
        // Clears the active dialog unconditionally, even if another dialog has since taken its
        // place.
        GameUIManager.Instance.ActiveDialog = null;
    }

}
