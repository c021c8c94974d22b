/*
 * On click, plays the coin sound and every coin's animation, skipping the sound while the first
 * coin still animates.
 */
using UnityEngine;

public class CoinJingleController : MonoBehaviour
{
	public GameObject[] Coins;
	
	void OnClick ()
	{
		// Only the first coin's animation gates the sound, so clicks during playback add no extra
		// jingle.
		if(!Coins[0].animation.isPlaying)
		{
			AudioController.Play(SoundHookID.UI_CoinSound);
		}
	
		foreach(GameObject Coin in Coins)
		{
			if(Coin.GetComponent<Animation>() != null)
			{
				Coin.animation.Play();
			}
		}
	}
}
