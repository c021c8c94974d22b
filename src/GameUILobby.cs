/*
 * Lobby screen view that holds references to the two player slots and to the gold, map and button
 * widgets. Each button handler raises a matching parameterless event, so the subscribers do the
 * actual work. Reset restores the start and back buttons and locks both player names.
 */
using UnityEngine;

public class GameUILobby : MonoBehaviour
{
    public MenuUILobbySlot PlayerSlotEnemy;
    public MenuUILobbySlot PlayerSlotUser;
    public UILabel LblGold;
    public UISprite ButtonGoldUp;
    public UISprite ButtonGoldDown;
    public UITexture TexStartButton;
    public UITexture TexBackButton;
    public UITexture TexMap;
    public UILabel LblMapName;
    public UILabel LblMapMode;
    public UILabel LblMapGoal;
    public UISprite ButtonMapNext;
    public UISprite ButtonMapPrev;

    /// <summary>
    /// Resets both slots, shows the start and back buttons again and makes both names non-editable.
    /// </summary>
    public void Reset()
    {
        if (PlayerSlotUser != null)
        {
            PlayerSlotUser.Reset();
        }

        if (PlayerSlotEnemy != null)
        {
            PlayerSlotEnemy.Reset();
        }

        TexStartButton.gameObject.SetActive(true);
        TexBackButton.gameObject.SetActive(true);
        PlayerSlotUser.SetNameEditable(false);
        PlayerSlotEnemy.SetNameEditable(false);
    }

    public void OnMapNext()
    {
        // An event with no subscribers is null, so each handler checks before raising it and does
        // nothing when nobody listens.
        if (MapNext != null)
        {
            MapNext();
        }
    }


    public void OnMapPrev()
    {
        if (MapPrev != null)
        {
            MapPrev();
        }
    }

    public void OnStart()
    {
        if (StartGame != null)
        {
            StartGame();
        }
    }

    public void OnBack()
    {
        if (Back != null)
        {
            Back();
        }
    }

    public void OnGoldUp()
    {
        if (GoldUp != null)
        {
            GoldUp();
        }
    }

    public void OnGoldDown()
    {
        if (GoldDown != null)
        {
            GoldDown();
        }
    }

    /// <summary>
    /// Raised separately from GoldUp and GoldDown, so subscribers can tell the release apart from
    /// the presses.
    /// </summary>
    public void OnGoldReleased()
    {
        if (GoldReleased != null)
        {
            GoldReleased();
        }
    }

    /// <summary>
    /// One delegate type per event, each taking no parameters and returning nothing.
    /// </summary>
    public delegate void MapNextDelegate();
    public delegate void MapPrevDelegate();
    public delegate void StartGameDelegate();
    public delegate void BackDelegate();
    public delegate void GoldUpDelegate();
    public delegate void GoldDownDelegate();
    public delegate void GoldReleasedDelegate();

    public event MapNextDelegate MapNext;
    public event MapPrevDelegate MapPrev;
    public event StartGameDelegate StartGame;
    public event BackDelegate Back;
    public event GoldUpDelegate GoldUp;
    public event GoldDownDelegate GoldDown;
    public event GoldReleasedDelegate GoldReleased;
}
