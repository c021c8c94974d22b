/*
 * Shows two countdown labels in networked games: the right label follows the local player's timer
 * and the left the opponent's. Outside net games Awake deactivates the object; otherwise both
 * labels start hidden. Initialize takes each player's timer and subscribes to timer ticks and game
 * turn and phase events. At each turn only the label for the active side is shown, while during
 * the deployment phase both are shown; the phase handlers remove themselves after their first
 * deployment event.
 */
using UnityEngine;

public class GameUINetworkTimer : MonoBehaviour
{
    private void Awake()
    {
        if (!NetworkController.IsNetGameConnected)
        {
            // disable this from running in non-network games.
            gameObject.SetActive(false);
        }
        else
        {
            _labelSecondsRemainingLeft.gameObject.SetActive(false);
            _labelSecondsRemainingRight.gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        Unregister();
    }

    public void Initialize(PlayerController localPlayer, PlayerController opponent)
    {
        if (localPlayer != null)
        {
            _timerLocal = localPlayer.Timer;
        }
        if (opponent != null)
        {
            _timerRemote = opponent.Timer;
        }
        Register();
    }

    public void SetVisibility(bool isVisible)
    {
        if (_labelSecondsRemainingLeft != null)
        {
            _labelSecondsRemainingLeft.gameObject.SetActive(isVisible);
        }

        if (_labelSecondsRemainingRight != null)
        {
            _labelSecondsRemainingRight.gameObject.SetActive(isVisible);
        }
    }

    private void Register()
    {
        // Unsubscribing first means repeated Initialize calls keep one subscription per event
        // instead of stacking handlers.
        Unregister();
        if (GameController.Instance != null)
        {
            GameController.Instance.PlayerTurnBegin += OnPlayerTurnBegin;

            GameController.Instance.PhaseBegan += OnPhaseBegin;
            GameController.Instance.PhaseEnded += OnPhaseEnded;
        }
        if (_timerLocal != null)
        {
            _timerLocal.Tick += OnTickLocal;
        }
        if (_timerRemote != null)
        {
            _timerRemote.Tick += OnTickRemote;
        }
    }

    private void Unregister()
    {
        if (GameController.Instance != null)
        {
            GameController.Instance.PlayerTurnBegin -= OnPlayerTurnBegin;

            GameController.Instance.PhaseBegan -= OnPhaseBegin;
            GameController.Instance.PhaseEnded -= OnPhaseEnded;
        }
        if (_timerLocal != null)
        {
            _timerLocal.Tick -= OnTickLocal;
        }
        if (_timerRemote != null)
        {
            _timerRemote.Tick -= OnTickRemote;
        }
    }

    private void OnTickLocal(float playerTimeRemaining)
    {
        // The local player's time goes to the right label and the opponent's to the left.
        SetTimerText(_labelSecondsRemainingRight, (int)playerTimeRemaining);
    }

    private void OnTickRemote(float remoteTimeRemaining)
    {
        SetTimerText(_labelSecondsRemainingLeft, (int)remoteTimeRemaining);
    }

    private static void SetTimerText(UILabel label, int secondsRemaining)
    {
        // The float time is truncated by the caller, so 125.9 seconds becomes 125 and shows as
        // "02:05"; 20 seconds and above is white, below 20 red.
        string secondsRemainingText = string.Format("{0:D2}:{1:D2}", secondsRemaining / 60, secondsRemaining % 60);
        Color secondsRemainingTextColor = secondsRemaining >= 20 ? Color.white : Color.red;
        SetTimerText(label, secondsRemainingText, secondsRemainingTextColor);
    }

    private void OnPlayerTurnBegin(PlayerController newPlayer)
    {
        if (newPlayer == null)
        {
            DebugBehaviour.LogWarning("New Player is null");
            return;
        }

        ToggleTimers(newPlayer);
    }

    private void ToggleTimers(PlayerController newPlayer)
    {
        GameUIPlayerArea uiplayerArea = GameUIManager.Instance.GetPlayerAreaForPlayer(newPlayer);
        // The local player is active when the area mapped to the new player is the manager's own
        // PlayerArea.
        bool isLocalPlayerActive = uiplayerArea == GameUIManager.Instance.PlayerArea;
        _labelSecondsRemainingRight.gameObject.SetActive(isLocalPlayerActive);
        _labelSecondsRemainingLeft.gameObject.SetActive(!isLocalPlayerActive);
    }

    private void OnPhaseBegin(PhaseBase newPhase)
    {
        if (newPhase == null)
        {
            return;
        }

        if (newPhase is PhaseDeployment)
        {
            // force visible during this phase
			_labelSecondsRemainingLeft.gameObject.SetActive(true);
			_labelSecondsRemainingRight.gameObject.SetActive(true);
            // Removed inside the handler, so later deployment phases no longer force both labels
            // on unless Register runs again.
            GameController.Instance.PhaseBegan -= OnPhaseBegin; // gotta do once
        }
    }

    private void OnPhaseEnded(PhaseBase oldPhase)
    {
        if (oldPhase == null)
        {
            return;
        }

        if (oldPhase is PhaseDeployment)
        {
            // return timer back to toggle state
            ToggleTimers(GameController.Instance.CurrentPlayer);
            GameController.Instance.PhaseEnded -= OnPhaseEnded; // remove handler after done
        }
    }

    private static void SetTimerText(UILabel labelToUpdate, string formattedTimerText, Color color)
    {
        // A missing label is skipped, leaving the text and colour untouched.
        if (labelToUpdate != null)
        {
            labelToUpdate.text = formattedTimerText;
            labelToUpdate.color = color;
        }
    }

    [SerializeField] private UILabel _labelSecondsRemainingLeft;
    [SerializeField] private UILabel _labelSecondsRemainingRight;

    private NetworkGameTimer _timerLocal;
    private NetworkGameTimer _timerRemote;
}
