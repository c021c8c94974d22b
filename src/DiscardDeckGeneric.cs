using System.Collections.Generic;

/// <summary>
/// A deck of cards with a draw pile and a discard pile. Cards are drawn from the top of the draw
/// pile; when it runs out, the discards are shuffled back in to form a new one. Shuffles use
/// FENVIBEXRandom, so both peers of a network game hold their decks in the same order.
/// </summary>
public class DiscardDeckGeneric<T>
{
	private readonly List<T> _drawCards;
	private readonly List<T> _discardCards;

	#region Constructors

	/// <summary>
	/// A new deck of the given cards, shuffled, with nothing discarded.
	/// </summary>
	public DiscardDeckGeneric(List<T> cards)
	{
		_drawCards = new List<T>(cards);
		_discardCards = new List<T>();
		Shuffle(_drawCards);
	}

	/// <summary>
	/// A deck with its piles exactly as given: the first draw card is drawn first.
	/// </summary>
	public DiscardDeckGeneric(List<T> drawCards, List<T> discardCards)
	{
		_drawCards = new List<T>(drawCards);
		_discardCards = new List<T>(discardCards);
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// Takes the top card of the draw pile, reshuffling the discards into it first when it is
	/// empty. Gives default (null) when both piles are empty.
	/// </summary>
	public T DrawCard()
	{
		if (_drawCards.Count == 0)
		{
			_drawCards.AddRange(_discardCards);
			_discardCards.Clear();
			Shuffle(_drawCards);
		}

		if (_drawCards.Count == 0)
		{
			return default(T);
		}

		T card = _drawCards[0];
		_drawCards.RemoveAt(0);
		return card;
	}

	public void DiscardCard(T card)
	{
		_discardCards.Add(card);
	}

	public IEnumerable<T> GetDrawCards()
	{
		return _drawCards;
	}

	public IEnumerable<T> GetDiscardCards()
	{
		return _discardCards;
	}

	public void ClearDeck()
	{
		_drawCards.Clear();
		_discardCards.Clear();
	}

	#endregion

	// Fisher-Yates: each card ends up in each place with equal chance.
	private static void Shuffle(List<T> cards)
	{
		for (int i = cards.Count - 1; i > 0; i--)
		{
			int j = FENVIBEXRandom.Random(0, i + 1);
			T swap = cards[i];
			cards[i] = cards[j];
			cards[j] = swap;
		}
	}
}
