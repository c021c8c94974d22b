/*
 * Shows and hides a full-screen transition overlay, either a black screen or a loading screen, by
 * tweening its alpha. ShowTransition picks the background, activates the overlay and plays the
 * tween forward, while HideTransition plays the same tween in reverse. TweenDone closes either
 * direction: it marks the transition done, deactivates the overlay if it faded out, and raises
 * ShowTransitionDone. A single instance is kept in a static field that Awake, OnDestroy and the
 * Instance getter share.
 */
using UnityEngine;

public class TransitionController : MonoBehaviour
{
    // --------------------------------------
    // Nested Enumerations
    // --------------------------------------
    public enum TransitionType
    {
        Black,
        LoadingTexture
    };

    /// <summary>
    /// Starts with an empty handler, so TweenDone can raise it without a null check; it fires after
    /// hides as well as shows.
    /// </summary>
    public event System.Action ShowTransitionDone = delegate { };

    // --------------------------------------
    // Public/Inspector Properties
    // --------------------------------------
    public TweenAlpha       TweenVisible;
    public GameObject       LoadingScreen;
    public UITexture        BlackScreen;
    public GameObject       parentObj;

    // --------------------------------------
    // Private Members
    // --------------------------------------
    private static TransitionController _instance;

    private TransitionType _curType = TransitionType.LoadingTexture;
    private bool _visible                         = false;
    private bool _doneTransition                  = true;

    // --------------------------------------
    // Properties
    // --------------------------------------
    public static TransitionController Instance
    {
        get
        {
            if (_instance == null)
            {
                // When no instance has registered yet, it is looked up on the object tagged
                // "PersistentGO", and that object is kept across scene loads.
                GameObject gameObj = GameObject.FindGameObjectWithTag("PersistentGO");
                if (gameObj != null)
                {
                    _instance = gameObj.GetComponent<TransitionController>();
                    DontDestroyOnLoad(gameObj);
                }
            }
            return _instance;
        }
    }

    // --------------------------------------
    // Unity Functions
    // --------------------------------------
    private void Awake()
    {
        // Code to let this TransitionController become "Mostly" persistent
        if (_instance != null && _instance != this)
        {
            // Only this duplicate component is destroyed, not its GameObject, so the first
            // registered instance stays.
            Destroy(this);
            return;
        }
        _instance = this;
    }

    private void OnDestroy()
    {
        // Only the registered instance clears the static, so destroying a duplicate leaves the
        // live instance in place.
        if (_instance == this)
        {
            _instance = null;
        }
    }

    // --------------------------------------
    // Public Functions
    // --------------------------------------
    public bool Done
    {
        // False from the start of a show or hide until TweenDone runs.
        get { return _doneTransition; }
    }

    public bool Visible
    {
        get { return _visible; }
    }

    public void ShowTransition(TransitionType transition, float dur)
    {
        _curType = transition;
        LoadTransitionBG();

        _visible = true;
        // The parent is activated before the tween plays so the fade-in can be seen.
        parentObj.SetActive(true);
        _doneTransition = false;

        TweenVisible.duration = dur;
        FENVIBEXTools.ResetPlayForward(TweenVisible);
    }

    public void HideTransition(float dur)
    {
        _doneTransition = false;

        TweenVisible.duration = dur;
        TweenVisible.PlayReverse();
    }

    public void TweenDone()
    {
        _doneTransition = true;

        // A reverse tween ends near alpha 0 and a forward one near 1, so this threshold tells a
        // finished hide from a finished show.
        if (TweenVisible.value <= .01f)
        {
            _visible = false;
            NGUITools.SetActive(parentObj, false); // for whatever reason "SetActive" creates garbage.... Probably where NGUITools is hiding.
        }

        ShowTransitionDone();
    }

    private void LoadTransitionBG()
    {
        switch (_curType)
        {
            case TransitionType.Black:
                BlackScreen.gameObject.SetActive(true);
                LoadingScreen.gameObject.SetActive(false);
                break;

            case TransitionType.LoadingTexture:
                BlackScreen.gameObject.SetActive(false);
                LoadingScreen.gameObject.SetActive(true);
                break;
        }
    }
}
