/*
 * Turns the defensive lore indicator on and off with a sound, an alpha fade and a particle effect.
 * _isShowing makes a repeated Show or Hide do nothing.
 */
using UnityEngine;

public class GameUILoreShieldSprite : MonoBehaviour {
	public TweenAlpha TweenVisible;
	public UISprite SpriteIcon;
	public ParticleSystem DefensiveActivate;

	private bool _isShowing			= false;

	public void Show() {
		if (!_isShowing) {
            AudioController.Play(SoundHookID.UI_Lore_DefensiveLore);
			FENVIBEXTools.ResetPlayForward(TweenVisible);
			DefensiveActivate.gameObject.SetActive(true);
			DefensiveActivate.Play();
			_isShowing = true;
		}
	}

	public void Hide() {
		if (_isShowing) {
			FENVIBEXTools.ResetPlayReverse(TweenVisible);
			DefensiveActivate.Stop();
			DefensiveActivate.gameObject.SetActive(false);
			_isShowing = false;
		}
	}
}
