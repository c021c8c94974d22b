/*
 * Plays the cancel effect once: it activates itself, starts the particles with their children and
 * the text fade, waits until the particles stop, then deactivates itself.
 */
using UnityEngine;
using System.Collections;

public class GameUILoreCancelFx : MonoBehaviour
{
    public ParticleSystem pSysParent;
    public TweenAlpha TweenText;

    public IEnumerator CoroutineDisplayEffect()
    {
        gameObject.SetActive(true);
        
        pSysParent.Play(true);
        FENVIBEXTools.ResetPlayForward(TweenText);

        yield return null;

        while (pSysParent.isPlaying)
        {
            yield return null;
        }

        gameObject.SetActive(false);
    }
}
