/*
 * Holds one player's lore cards as a draw and discard deck. The deck is built either from a fixed
 * ID list set on the component or from the player's faction deck, trimmed by deployed units and
 * restricted IDs. Drawn cards are reset before they are returned, and shutdown resets every card
 * in both piles before dropping the deck.
 */
using UnityEngine;
using System.Collections.Generic;



public class LoreCardDeck : MonoBehaviour {

    public DiscardDeckGeneric<LoreCardBase> deck;

    public List<LoreCardID> initializationList = new List<LoreCardID>();

    /// <summary>
    /// Resets each card in both the discard and draw piles so no modifier or playability state
    /// carries over, then empties and releases the deck; a deck that was never built is skipped.
    /// </summary>
    private void OnGameShutdown()
    {
        if (deck == null)
            return;

        foreach (LoreCardBase card in deck.GetDiscardCards())
        {
            if (card != null)
                card.ResetCard();
        }

        foreach (LoreCardBase card in deck.GetDrawCards())
        {
            if (card != null)
                card.ResetCard();
        }

        deck.ClearDeck();

        deck = null;
    }

    /// <summary>
    /// The deck must already exist. Each drawn card is reset, so its cached playability starts
    /// false and the next CheckPlayability raises the change event if it is playable. A null result
    /// from the deck is passed straight back.
    /// </summary>
    public LoreCardBase DrawLoreCard()
    {
        LoreCardBase card = deck.DrawCard();

        if (card != null)
            card.ResetCard();

        return card;
    }

    /// <summary>
    /// Plays the UI button sound on every discard, then hands the card to the discard pile.
    /// </summary>
    public void DiscardLoreCard(LoreCardBase toDiscard)
    {
        AudioController.Play(SoundHookID.UI_Button);

        deck.DiscardCard(toDiscard);
    }

    /// <summary>
    /// A non-empty initialization list takes priority over the player's faction, and in that case
    /// no unit or restriction filtering is applied.
    /// </summary>
    public void CreateLoreDeckForPlayer(PlayerController player)
    {
        if(initializationList != null && initializationList.Count > 0)
        {
            CreateDeckFromInitializationList();
            return;
        }

        List<LoreCardBase> loreCards = null;

        switch (player.Data.Faction)
        {
            case Faction.Daqan:
                loreCards = LoreCardFactory.CreateDaqanLoreDeck();
                break;

            case Faction.Uthuk:
                loreCards = LoreCardFactory.CreateUthukLoreDeck();
                break;
            case Faction.Bandit:
                loreCards = LoreCardFactory.CreateBanditLoreDeck();
                break;
        }

        HashSet<UnitController> deployedUnits = player.GetAllUnits();
        if(deployedUnits != null)
        {
            // Null cards and cards that reject the deployed units are dropped only when the unit
            // set is non-null.
            loreCards.RemoveAll(card => card == null || !card.IncludeCardInDeckForUnits(deployedUnits));
        }
        // Cards whose ID the player has restricted are removed, whether or not units were found.
        loreCards.RemoveAll(card => player.IsLoreIDRestricted(card.ID));
        deck = new DiscardDeckGeneric<LoreCardBase>(loreCards);
    }

    /// <summary>
    /// Builds one fresh card per listed ID in list order, so a repeated ID gives separate
    /// instances. An ID the factory doesn't handle adds a null entry, which DrawLoreCard passes
    /// back as null. The discard pile starts empty.
    /// </summary>
    public void CreateDeckFromInitializationList()
    {
        List<LoreCardBase> cards = new List<LoreCardBase>();
        foreach(LoreCardID id in initializationList)
        {
            cards.Add(LoreCardFactory.CreateCardFromTypeID(id));
        }
        deck = new DiscardDeckGeneric<LoreCardBase>(cards, new List<LoreCardBase>());
    }
}
