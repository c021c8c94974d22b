using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The seeded random source: a network game needs the same rolls on both peers.
/// </summary>
[Collection("Engine")]
public class SeededRandomTests
{
	private static readonly Dictionary<DieResult, float> kDie = new Dictionary<DieResult, float>
	{
		{ DieResult.Hit, 0.4f },
		{ DieResult.Morale, 0.3f },
		{ DieResult.Lore, 0.3f },
	};

	private static List<DieResult> RollDice(int seed, int count)
	{
		FENVIBEXRandom.Seed = seed;
		List<DieResult> results = new List<DieResult>();
		for (int i = 0; i < count; i++)
		{
			CombatDie die = new CombatDie();
			die.RollRandom(kDie);
			results.Add(die.Result);
		}
		return results;
	}

	[Fact]
	public void SameSeedGivesSameRolls()
	{
		List<DieResult> first = RollDice(1234, 40);
		List<DieResult> second = RollDice(1234, 40);

		Assert.Equal(first, second);
		Assert.Equal(40, FENVIBEXRandom.Count);
		Assert.NotEqual(first, RollDice(4321, 40));
	}
}

/// <summary>
/// The open list of the path search: AStarManager's comparisons compare costs in reverse, so the
/// heap must give the cheapest item first, and UpdateKey must move an item whose cost dropped.
/// </summary>
public class HeapTests
{
	private static Heap<string> CreateCostHeap(Dictionary<string, int> costs)
	{
		// Same shape as AStarManager.DefaultDistanceComparer.
		return new Heap<string>(4, (a, b) =>
		{
			if (a == null && b != null) return -1;
			if (a != null && b == null) return 1;
			if (a == null && b == null) return 0;
			return costs[b].CompareTo(costs[a]);
		});
	}

	[Fact]
	public void PopsCheapestFirst()
	{
		Dictionary<string, int> costs = new Dictionary<string, int> { { "a", 5 }, { "b", 1 }, { "c", 9 }, { "d", 3 }, { "e", 7 } };
		Heap<string> heap = CreateCostHeap(costs);
		foreach (string item in costs.Keys)
		{
			heap.Add(item);
		}

		List<string> popped = new List<string>();
		while (heap.Count != 0)
		{
			popped.Add(heap.Pop());
		}

		Assert.Equal(new[] { "b", "d", "a", "e", "c" }, popped);
	}

	[Fact]
	public void UpdateKeyReordersAfterCostDrops()
	{
		// As in BuildReachableDistanceMap: all start unreached, then distances are found.
		Dictionary<string, int> costs = new Dictionary<string, int> { { "start", 0 }, { "x", int.MaxValue }, { "y", int.MaxValue }, { "z", int.MaxValue } };
		Heap<string> heap = CreateCostHeap(costs);
		foreach (string item in costs.Keys)
		{
			heap.Add(item);
		}

		Assert.Equal("start", heap.Pop());
		Assert.False(heap.Contains("start"));
		Assert.True(heap.Contains("z"));

		costs["z"] = 1;
		heap.UpdateKey("z");
		costs["y"] = 2;
		heap.UpdateKey("y");
		// An item no longer in the heap is left out.
		heap.UpdateKey("start");

		Assert.Equal("z", heap.Pop());
		Assert.Equal("y", heap.Pop());
		Assert.Equal("x", heap.Pop());
		Assert.Equal(0, heap.Count);
	}

	[Fact]
	public void NullSortsLast()
	{
		Dictionary<string, int> costs = new Dictionary<string, int> { { "a", 2 }, { "b", 1 } };
		Heap<string> heap = CreateCostHeap(costs);
		heap.Add(null);
		heap.Add("a");
		heap.Add("b");

		Assert.True(heap.Contains(null));
		Assert.Equal("b", heap.Pop());
		Assert.Equal("a", heap.Pop());
		Assert.Null(heap.Pop());
		Assert.False(heap.Contains(null));
	}
}

/// <summary>
/// The lore deck: draws in order, and once the draw pile is empty the discards come back.
/// </summary>
[Collection("Engine")]
public class LoreDeckTests
{
	private static readonly LoreCardID[] kCards =
	{
		LoreCardID.Daqan_StalwartDefenders, LoreCardID.Daqan_WallOfSteel, LoreCardID.Daqan_BattleCry,
	};

	private static LoreCardDeck CreateDeck()
	{
		LoreCardDeck deck = new GameObject("LoreDeck").AddComponent<LoreCardDeck>();
		deck.initializationList = new List<LoreCardID>(kCards);
		deck.CreateDeckFromInitializationList();
		return deck;
	}

	[Fact]
	public void DrawsTheInitializationListInOrder()
	{
		LoreCardDeck deck = CreateDeck();

		Assert.Equal(kCards, new[] { deck.DrawLoreCard().ID, deck.DrawLoreCard().ID, deck.DrawLoreCard().ID });
		Assert.Null(deck.DrawLoreCard());
	}

	[Fact]
	public void ReshufflesDiscardsWhenDrawPileIsEmpty()
	{
		LoreCardDeck deck = CreateDeck();
		LoreCardBase first = deck.DrawLoreCard();
		LoreCardBase second = deck.DrawLoreCard();
		deck.DiscardLoreCard(first);
		deck.DiscardLoreCard(second);

		// The last undrawn card still comes before any discard.
		Assert.Equal(LoreCardID.Daqan_BattleCry, deck.DrawLoreCard().ID);

		LoreCardBase[] redrawn = { deck.DrawLoreCard(), deck.DrawLoreCard() };
		Assert.Equal(new[] { first, second }.OrderBy(c => c.ID), redrawn.OrderBy(c => c.ID));
		Assert.Empty(deck.deck.GetDiscardCards());
		Assert.Null(deck.DrawLoreCard());
	}

	[Fact]
	public void NewDeckIsShuffledBySeed()
	{
		List<int> cards = Enumerable.Range(0, 20).ToList();

		FENVIBEXRandom.Seed = 99;
		DiscardDeckGeneric<int> deck1 = new DiscardDeckGeneric<int>(cards);
		FENVIBEXRandom.Seed = 99;
		DiscardDeckGeneric<int> deck2 = new DiscardDeckGeneric<int>(cards);

		List<int> drawn1 = cards.Select(c => deck1.DrawCard()).ToList();
		List<int> drawn2 = cards.Select(c => deck2.DrawCard()).ToList();
		Assert.Equal(drawn1, drawn2);
		Assert.NotEqual(cards, drawn1);
		Assert.Equal(cards, drawn1.OrderBy(c => c));
	}
}
