using System;
using UnityEngine;

/// <summary>
/// The command phase's card picker. The browser offers the hand; a committed card (or a card
/// given up through the forfeit slot) is raised as CardCommitted, and once the phase accepts it, it
/// is shown with a cancel button, which raises CardCancelled. The tab of the advisor whose kind of
/// card is on show (general, wizard or scout) is lit.
/// </summary>
public class GameUICommandPhase : MonoBehaviour
{
	#region Nested Types

	/// <summary>
	/// The advisor behind a kind of card; the values index PersonTabs.
	/// </summary>
	public enum CommandPickerState
	{
		General,
		Wizard,
		Scout
	}

	#endregion

	#region Data

	public GameUICommandBrowser Browser;
	public GameUICommandCardView CommittedCardView;
	public GameObject ButtonCancel;
	public GameUICommandPersonTab[] PersonTabs;

	public event Action<CommandCardBase> CardSelected = delegate { };
	public event Action<CommandCardBase> CardCommitted = delegate { };
	public event Action<CommandCardBase> CardCancelled = delegate { };

	private CommandCardBase _committedCard;

	#endregion

	#region Life Cycle

	private void Awake()
	{
		Browser.CardSelected += OnBrowserCardSelected;
		Browser.CardCommitted += OnBrowserCardCommitted;
		Browser.CardForfeited += OnBrowserCardForfeited;
	}

	private void OnDestroy()
	{
		Browser.CardSelected -= OnBrowserCardSelected;
		Browser.CardCommitted -= OnBrowserCardCommitted;
		Browser.CardForfeited -= OnBrowserCardForfeited;
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// Offers the player's hand again and drops any committed card. A browser on screen is shown
	/// again, which lets it take input after a cancel.
	/// </summary>
	public void LoadPlayer(PlayerController player)
	{
		_committedCard = null;
		CommittedCardView.LoadCommandCard(null);
		ButtonCancel.SetActive(false);
		Browser.LoadCommandCards(player.GetCommandCardHand());

		if (Browser.gameObject.activeInHierarchy)
		{
			Browser.ShowAnimated();
		}
	}

	public void ShowAnimated()
	{
		gameObject.SetActive(true);
		Browser.ShowAnimated();
		if (_committedCard != null)
		{
			CommittedCardView.gameObject.SetActive(true);
			ButtonCancel.SetActive(true);
		}
	}

	public void HideAnimated()
	{
		Browser.HideAnimated();
		CommittedCardView.gameObject.SetActive(false);
		ButtonCancel.SetActive(false);
	}

	public void SetCurrentCommandCardUsable(bool isUsable)
	{
		Browser.SetCommandCardUsable(isUsable);
	}

	public void ShowCommittedCommandCard(CommandCardBase card)
	{
		_committedCard = card;
		CommittedCardView.LoadCommandCard(card, true);
		ButtonCancel.SetActive(true);
		SetActivePersonTab(card);
	}

	#endregion

	#region Event Handlers

	/// <summary>
	/// Called by the cancel button under the committed card.
	/// </summary>
	public void OnCancelTapped()
	{
		if (_committedCard == null)
		{
			return;
		}

		AudioController.Play(SoundHookID.UI_Button);
		ButtonCancel.SetActive(false);
		CardCancelled(_committedCard);
	}

	private void OnBrowserCardSelected(CommandCardBase card)
	{
		SetActivePersonTab(card);
		CardSelected(card);
	}

	private void OnBrowserCardCommitted(CommandCardBase card)
	{
		CardCommitted(card);
	}

	/// <summary>
	/// The card picked in the forfeit slot is given up and committed as a forfeit order.
	/// </summary>
	private void OnBrowserCardForfeited(CommandCardBase card)
	{
		card.ForfeitCard();
		CardCommitted(card);
	}

	#endregion

	#region Private Methods

	private void SetActivePersonTab(CommandCardBase card)
	{
		CommandPickerState advisor = CommandPickerState.General;
		if (card.IsForfeited || CommandCardBase.IsTypeIDScout(card.TypeID))
		{
			advisor = CommandPickerState.Scout;
		}
		else if (CommandCardBase.IsTypeIDSpecial(card.TypeID))
		{
			advisor = CommandPickerState.Wizard;
		}

		for (int i = 0; i < PersonTabs.Length; i++)
		{
			PersonTabs[i].SetTabActive(i == (int)advisor);
		}
	}

	#endregion
}
