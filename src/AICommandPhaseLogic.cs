/*
 * Plans and carries out an AI player's command-card phase. Each playable command card is
 * simulated, first alone and then with each affordable lore card. Units are greedily ordered one
 * at a time, using the player's win condition to pick the best unit and hex, and each arrangement
 * is scored. Candidates collect in a shared static list, and one is chosen by difficulty (or the
 * single best is taken) and then issued. Status effects are masked with temporary modifiers before
 * the search and must be removed again before any order is issued. The search stops early once a
 * 12-second budget, measured with Time.time, is used up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;

public static class AICommandPhaseLogic {
	/// <summary>
	/// The budget is only checked between whole arrangement searches, so a single search can run
	/// past it before the phase notices.
	/// </summary>
	private const int kTimeoutInSeconds = 12;
	/// <summary>
	/// Candidate arrangements gathered across the whole search for ChooseBestOrders; it is cleared
	/// after orders are issued so the next phase starts empty.
	/// </summary>
	private static List<AIOrders> s_potentialResults = new List<AIOrders>(16);
	/// <summary>
	/// The player's lore at phase start; GetPlayableLoreCards filters by it and RecordStatusEffects
	/// needs at least 2, so it must be set before either runs.
	/// </summary>
	private static int s_loreAvailableDuringSearch;
	/// <summary>
	/// Temporary modifiers added by RecordStatusEffects and destroyed by ReapplyStatusEffects; they
	/// live only for the length of the search.
	/// </summary>
	private static List<ModifierIgnoreStatusEffects> _ignoreStatusMods = new List<ModifierIgnoreStatusEffects>();

	public static IEnumerator CoroutinePerformPhase(int playerId) {
		float startTime = Time.time;

		PlayerController player = GameController.Instance.GetPlayerForID(playerId);
		if (player == null || !player.IsAI) {
			DebugBehaviour.LogError("Trying to run AI CommandCardPhase logic with invalid player.");
			yield break;
		}

		AIBaseLogic.AIDifficulty difficulty = player.AIDifficulty;
		List<CommandCardBase> allCards = GetSortedCommandCards(player);
		if (allCards == null || allCards.Count == 0) {
			yield break;
		}

		s_loreAvailableDuringSearch = player.Data.LoreCount;
		List<LoreCardBase> allLoreCards = GetPlayableLoreCards(player);

		// For creating orders, some units may have been exhausted.
		// We need to make them unexhausted until the order has been issused.
		RecordStatusEffects(player);
		// Puts each card back to its start values, as CoroutineGetBestArrangement also does after
		// its simulated IssueOrder calls, so the search starts from unplayed cards.
		foreach (CommandCardBase card in allCards) {
			card.ResetToStartValues();
			card.ResetCommandCardJustPlayed();
		}

		List<ILoreTargetMultipleUnits> multiUnitLoreCards = new List<ILoreTargetMultipleUnits>();
		ILoreTargetMultipleUnits multiUnitLore = null;
		// Multi-unit lore cards start the search with every possible unit chosen, and are kept
		// aside for the disarray checks later in the phase.
		for (int i = 0; i < allLoreCards.Count; i++) {
			multiUnitLore = allLoreCards[i] as ILoreTargetMultipleUnits;
			if (multiUnitLore != null) {
				multiUnitLore.ClearChosenUnits();
				multiUnitLore.AddAllPossibleUnits();
				multiUnitLoreCards.Add(multiUnitLore);
			}
		}
		yield return null;

		AIOrders currentBestOrders = null;
		bool tookTooLong = false;
		// Cards are sorted with exhausted ones last, so the first exhausted card means every later
		// one is exhausted too and the loop can stop. The forfeit card, searched after the other
		// playable cards, is what is left when they are all exhausted.
		foreach (CommandCardBase card in allCards) {
			if (card.IsExhausted) {
				break;
			}
			// Each card is searched once without lore here, then once per playable lore card in
			// the loop below.
			yield return PersistentGameObject.Instance.StartCoroutine(
						CoroutineGetBestArrangement(
							card,
							null,
							(AIOrders arrangement) => {
								if (arrangement != null && arrangement.OrderCount > 0) {
									// The best arrangement so far is the high score that later
									// cards and lore variants must beat; on a tie the card searched
									// first (forfeit is last) keeps it.
									if (currentBestOrders == null || arrangement.Score > currentBestOrders.Score) {
										currentBestOrders = arrangement;
									}
									s_potentialResults.Add(arrangement);
								}
							}
						)
			);

			if (Time.time - startTime > kTimeoutInSeconds) {
				DebugBehaviour.LogWarning(string.Format("AI TimeTrail {0} seconds", Time.time - startTime));
				tookTooLong = true;
				break;
			}

			foreach (LoreCardBase loreCard in allLoreCards) {
				yield return PersistentGameObject.Instance.StartCoroutine(
							CoroutineGetBestArrangement(
								card,
								loreCard,
								(AIOrders arrangement) => {
									// A lore variant is kept only if it beats the best
									// arrangement so far, so lore is never spent for no gain.
									if (arrangement != null && arrangement.OrderCount > 0 && currentBestOrders != null && arrangement.Score > currentBestOrders.Score) {
										// If we found a new high score for a card that modifies a lore card, then that card
										// accompanies these orders.
										if (multiUnitLore != null) {
											arrangement.AssignLoreCardOrder(loreCard);
										}
										currentBestOrders = arrangement;
										s_potentialResults.Add(arrangement);
									}
								}
							)
				);
				if (Time.time - startTime > kTimeoutInSeconds) {
					DebugBehaviour.LogWarning(string.Format("AI TimeTrail {0} seconds", Time.time - startTime));
					tookTooLong = true;
					break;
				}
			}
		}
		// On timeout the masking modifiers are removed before anything is issued, and the pick is
		// made from whatever was collected before the budget ran out.
		if (tookTooLong) {
			DebugBehaviour.Log("Starting arrangment that exceeded the maximum alloted time by itself.");
			ReapplyStatusEffects();
			if (s_potentialResults == null || s_potentialResults.Count == 0) {
				DebugBehaviour.LogError("No results returned in time.");
				IssueNoOrders(allCards);
				yield break;
			}
			yield return PersistentGameObject.Instance.StartCoroutine(CoroutineIssueOrders(ChooseBestOrders(s_potentialResults, difficulty)));
			s_potentialResults.Clear();
			yield break;
		}

		// Any later pass runs only while this is still positive; it is not rechecked before the
		// first of those passes starts.
		float remainingTime = kTimeoutInSeconds - (Time.time - startTime);
		AIOrders forceMoveArrangement = null;
		// When the top-sorted card has been played more than once, it is searched one more time as
		// a special card, using the card object from its earlier result, and that arrangement
		// becomes a further candidate if it has orders.
		if (remainingTime > 0 && allCards[0].NumberOfTimesPlayed > 1) {
			List<AIOrders> specialReturn = s_potentialResults.FindAll(new Predicate<AIOrders>((priorResult) => {
				return priorResult.Card.TypeID == allCards[0].TypeID;
			}));
			if (specialReturn != null && specialReturn.Count > 0) {
				CommandCardSpecialBase card = specialReturn[0].Card as CommandCardSpecialBase;
				yield return PersistentGameObject.Instance.StartCoroutine(
					CoroutineGetBestArrangement(
						card,
						null,
						(AIOrders arrangement) => {
							forceMoveArrangement = arrangement;
						}
					)
				);
				if (forceMoveArrangement != null && forceMoveArrangement.OrderCount > 0) {
					s_potentialResults.Add(forceMoveArrangement);
				}
			}
		}

		// A second lore-free pass runs only if at least one multi-unit lore card is not in
		// disarray; TrueForAll on an empty list is true, so with no such cards this pass is
		// skipped. It stops at the first exhausted card, at the forfeit card, or once the best
		// orders carry an offensive lore order.
		if (remainingTime > 0 && !multiUnitLoreCards.TrueForAll(CardInDisarrayHelper.IsCardInDisarray) && currentBestOrders != null) {
			foreach (CommandCardBase card in allCards) {
				if (card.IsExhausted || currentBestOrders.HasLoreOrders(LoreCardBase.LoreCardPlayType.Offensive) || card.TypeID == CommandCardType.CC_Forfeit) {
					break;
				}
				yield return PersistentGameObject.Instance.StartCoroutine(
							CoroutineGetBestArrangement(
								card,
								null,
								(AIOrders arrangement) => {
									if (arrangement != null && arrangement.OrderCount > 0) {
										if (arrangement.Score > currentBestOrders.Score) {
											currentBestOrders = arrangement;
										}
										if (s_loreAvailableDuringSearch >= 2) {
											s_potentialResults.Add(arrangement);
										}
										else {
											s_potentialResults.Add(arrangement);
										}
									}
								}
							)
                );

				if (Time.time - startTime > kTimeoutInSeconds) {
					DebugBehaviour.LogWarning(string.Format("AI TimeTrail {0} seconds", Time.time - startTime));
					tookTooLong = true;
					break;
				}
			}
		}

		// Every path that reaches the issuing step clears the masking modifiers first, so real
		// orders see each unit's actual status.
		ReapplyStatusEffects();
		if (s_potentialResults == null || s_potentialResults.Count == 0) {
			DebugBehaviour.LogError("No results returned in time.");
			IssueNoOrders(allCards);
			yield break;
		}

		// When every multi-unit lore card is in disarray, or there are none, the single best
		// arrangement is issued whatever the difficulty; otherwise ChooseBestOrders may pick a
		// lower-ranked one.
		if (multiUnitLoreCards.TrueForAll(CardInDisarrayHelper.IsCardInDisarray) && currentBestOrders != null) {
			yield return PersistentGameObject.Instance.StartCoroutine(CoroutineIssueOrders(currentBestOrders));
		}
		else {
			yield return PersistentGameObject.Instance.StartCoroutine(CoroutineIssueOrders(ChooseBestOrders(s_potentialResults, difficulty)));
		}

		s_potentialResults.Clear();
	}

	/// <summary>
	/// Simulates one card by repeatedly taking the best greedy move, ordering that unit on the card
	/// and syncing it to its target hex so the next pick works from the new board. It then undoes
	/// every simulated move and hands the total score to the callback.
	/// </summary>
	static IEnumerator CoroutineGetBestArrangement(CommandCardBase card, LoreCardBase modifyingLoreCard, Action<AIOrders> arrangementFinishedCallback) {
		if (card == null || arrangementFinishedCallback == null) {
			DebugBehaviour.LogError("Cannot get best arrangement with invalid input.");
			yield break;
		}

		AIOrders.UnitOrderAI moveResultWithCard = null;
		AIOrders.UnitOrderAI moveBest = null;
		AIOrders result = new AIOrders(card);

		// If we're doing a special card, apply all modifiers now
		CommandCardSpecialBase specialCC = card as CommandCardSpecialBase;
		if (specialCC != null) {
			// Special cards apply their modifiers before any unit is picked, so the picks see the
			// card's effects.
			specialCC.ApplyModsAllSilent();
			yield return null; // So the Automaton has a chance to be highlighted
		}

		// Stops when the card has no orders left or when no unit can be found, whichever comes
		// first.
		while (card.RemainingOrders > 0) {
			yield return PersistentGameObject.Instance.StartCoroutine(
				CoroutineGetBestGreedyMove(
					card,
					null,
					(AIOrders.UnitOrderAI moveResult) => {
						moveBest = moveResult;
					}
				)
			);

			if (moveBest == null || moveBest.UnitToMove == null) {
				break;
			} else {
				// Until an offensive lore order is recorded, each step is also tried with the lore
				// card, and that version is used only when it scores strictly higher.
				if (modifyingLoreCard != null && !result.HasLoreOrders(LoreCardBase.LoreCardPlayType.Offensive)) {
					moveResultWithCard = null;
					yield return PersistentGameObject.Instance.StartCoroutine(
						CoroutineGetBestGreedyMove(
							card,
							modifyingLoreCard,
							(AIOrders.UnitOrderAI moveResult) => {
								moveResultWithCard = moveResult;
							}
						)
					);

					// With no move found with the card, the move found without it is issued.
					if (moveResultWithCard != null && moveResultWithCard.Score > moveBest.Score) {
						moveBest = moveResultWithCard;
						result.AssignLoreCardOrder(modifyingLoreCard);
					}
				}

				// Ordering the unit on the card matters, because the next greedy pick leaves out
				// the card's ordered units.
				card.IssueOrder(moveBest.UnitToMove);
				moveBest.UnitToMove.SyncToHex(moveBest.HexToMoveTo);
				result.Score += moveBest.Score;
				result.AssignOrder(moveBest);
				yield return null;
			}
		}
		card.ResetToStartValues();
		// More orders earn a bonus of 10% each; for example, three moves summing 30 give 30 × 1.3
		// = 39.
		result.Score *= 1f + 0.1f * result.OrderCount;
		if (result.AllOrders != null) {
			// Units are restored in reverse order of their simulated moves, each back to the start
			// hex the phase recorded for it.
			foreach (AIOrders.UnitOrderAI givenOrder in Enumerable.Reverse(result.AllOrders)) {
				givenOrder.UnitToMove.SyncToHex(GameController.Instance.CurrentPhase.GetStartHexForUnit(givenOrder.UnitToMove));
			}
		}
		yield return null;
		arrangementFinishedCallback(result);
	}

	/// <summary>
	/// Offers only units the card can activate that it has not already ordered, then leaves the
	/// scoring to the win condition; a null card or no activatable units reports null.
	/// </summary>
	static IEnumerator CoroutineGetBestGreedyMove(CommandCardBase card, LoreCardBase modifyingLoreCard, Action<AIOrders.UnitOrderAI> finishedDelegate) {
		if (card == null) {
			DebugBehaviour.LogError("Cannot get move for null Command Card.");
			finishedDelegate(null);
			yield break;
		}

		HashSet<UnitController> availableUnits = card.GetActivatableUnits();
		if (availableUnits == null || availableUnits.Count == 0) {
			finishedDelegate(null);
			yield break;
		}

		IEnumerable<UnitController> activateableUnits = null;
		List<UnitController> orderedUnits = card.GetOrderedUnits();
		if (orderedUnits != null && orderedUnits.Count > 0) {
			activateableUnits = availableUnits.Except(orderedUnits);
		}
		else {
			activateableUnits = availableUnits;
		}
		if (activateableUnits == null) {
			yield break;
		}

		yield return PersistentGameObject.Instance.StartCoroutine(CoroutineGetBestGreedyMove(activateableUnits, modifyingLoreCard, finishedDelegate));
	}

	/// <summary>
	/// The best unit and hex come from the current player's win condition.
	/// </summary>
	static IEnumerator CoroutineGetBestGreedyMove(IEnumerable<UnitController> activateableUnits, LoreCardBase modifyingLoreCard, Action<AIOrders.UnitOrderAI> finishedDelegate) {
		int playerId = GameController.Instance.CurrentPlayer.Data.ID;
		WinConditionBase wcForPlayer = GameController.Instance.CurrentMission.GetWinConditionForPlayerID(playerId);
		if (wcForPlayer == null) {
			DebugBehaviour.LogError("Unable to find win condition for player");
			yield break;
		}

		yield return PersistentGameObject.Instance.StartCoroutine(wcForPlayer.CoroutineGetBestUnit(activateableUnits, modifyingLoreCard, finishedDelegate));
	}

	/// <summary>
	/// No card can order a unit (only the units the win condition moves itself are left): the
	/// forfeit card is played with no orders, so the phase still has a plan to commit.
	/// </summary>
	static void IssueNoOrders(List<CommandCardBase> allCards) {
		AIBaseLogic.CurrentOrders = new AIOrders(allCards.Find(card => card.TypeID == CommandCardType.CC_Forfeit));
	}

	/// <summary>
	/// Stores the orders as AIBaseLogic.CurrentOrders, which the move phase reads later, then lets
	/// each ordered unit try its planned lore target before activating it.
	/// </summary>
	static IEnumerator CoroutineIssueOrders(AIOrders orders) {
		if (orders == null || orders.AllOrders == null) {
			yield break;
		}

		AIBaseLogic.CurrentOrders = orders;
		foreach (AIOrders.UnitOrderAI givenOrder in orders.AllOrders) {
			yield return PersistentGameObject.Instance.StartCoroutine(GameController.Instance.CurrentPhase.CoroutineTryPlannedTargetLoreCard(givenOrder.UnitToMove));
			yield return PersistentGameObject.Instance.StartCoroutine(CoroutineActivateOrder(orders.Card, givenOrder));
		}
	}

	static IEnumerator CoroutineActivateOrder(CommandCardBase commandCard, AIOrders.UnitOrderAI order) {
		if (commandCard == null || order == null) {
			yield break;
		}

		UnitController toActivate = order.UnitToMove;
		if (toActivate == null) {
			yield break;
		}

		toActivate.ActivateUnit();
		// Bonus orders activate the unit without using up one of the card's orders.
		if (!order.IsBonusOrder) {
			commandCard.IssueOrder(toActivate);
		}
		yield return PersistentGameObject.Instance.StartCoroutine(CoroutineRemoveStatusEffects(toActivate));
	}

	/// <summary>
	/// Each status modifier is paid off if the player can afford it at that moment. For example,
	/// with lore 3 and two effects costing 2 each, the first is removed (leaving 1) and the second
	/// stays. The lore display is refreshed once after the loop.
	/// </summary>
	public static IEnumerator CoroutineRemoveStatusEffects(UnitController unit) {
		Component[] statusEffects = unit.GetComponents(typeof(IModifierStatus));
		if (statusEffects != null && statusEffects.Length > 0) {
			int costToRemove = 0;
			IModifierStatus statusMod = null;
			for (int i = 0; i < statusEffects.Length; i++) {
				statusMod = statusEffects[i] as IModifierStatus;
				if (statusMod == null) {
					continue;
				}

				costToRemove = statusMod.LoreCostToRemove();
				if (RemoveStatusEffectDecision(unit.UnitData.PlayerID, costToRemove)) {
					yield return PersistentGameObject.Instance.StartCoroutine(CameraController.Instance.CoroutineAnimateFocusWorldPositionTo(unit.transform.position, 0.5f));

					AudioController.Play(SoundHookID.Command_Tap_StatusDialog_PayLore);
					EffectFactory.Create(EffectType.RemoveStatus, unit.transform.position, GameController.Instance.GetPlayerForID(unit.UnitData.PlayerID).Data.Faction);
					statusMod.RemoveStatusEffect();

					GameController.Instance.CurrentPlayer.Data.LoreCount -= costToRemove;
					yield return new WaitForSeconds(1.5f);
				}
			}
			GameUIManager.Instance.SetLoreQtyForPlayer(GameController.Instance.CurrentPlayer);
		}
	}

	static bool RemoveStatusEffectDecision(int playerId, int costToRemove) {
		PlayerController player = GameController.Instance.GetPlayerForID(playerId);
		if (player == null || !player.IsAI) {
			DebugBehaviour.LogError("Trying to make remove status decision with invalid player.");
			return false;
		}

		// Returns false for a player that is missing or not an AI.
		return player.Data.LoreCount >= costToRemove;
	}

	/// <summary>
	/// Returns the hand with every Scout card taken out, sorted in search order.
	/// </summary>
	static List<CommandCardBase> GetSortedCommandCards(PlayerController player) {
		if (player == null) {
			return null;
		}

		List<CommandCardBase> result = player.GetCommandCardHand();
		result.RemoveAll(new Predicate<CommandCardBase>((card) => { return (card.TypeID == CommandCardType.CC_Scout); }));
		result.Sort(CompareCC);
		return result;
	}

	// Used to sort command cards into order we'll search options
	static int CompareCC(CommandCardBase a, CommandCardBase b) {
		// Nulls sort last, then exhausted cards, then the forfeit card; the rest put the card with
		// more TotalOrders first, so a 3-order card is searched before a 2-order card.
		if (a == null && b == null) {
			return 0;
		}
		else if (a == null && b != null) {
			return 1;
		}
		else if (a != null && b == null) {
			return -1;
		}

		if (a.IsExhausted && b.IsExhausted) {
			return 0;
		}
		else if (a.IsExhausted && !b.IsExhausted) {
			return 1;
		}
		else if (!a.IsExhausted && b.IsExhausted) {
			return -1;
		}

		if (a is CommandCardForfeit && !(b is CommandCardForfeit)) {
			return 1;
		}
		else if (!(a is CommandCardForfeit) && b is CommandCardForfeit) {
			return -1;
		}

		return (b.TotalOrders.CompareTo(a.TotalOrders));
	}

	static List<LoreCardBase> GetPlayableLoreCards(PlayerController player) {
		List<LoreCardBase> results = new List<LoreCardBase>(4);
		// Keeps only predetermined lore cards the player can afford at search start, and only one
		// card for each ID.
		foreach (LoreCardBase loreCard in player.GetLoreHand().Where(card => card != null && card is ILorePredetermine && card.Cost <= s_loreAvailableDuringSearch)) {
			if (results.Any(card => card.ID == loreCard.ID)) {
				continue;
			}

			results.Add(loreCard);
		}

		return results;
	}

	/// <summary>
	/// For each unit carrying status modifiers, their types are OR-ed together and one ignore
	/// modifier is added, so the search plans as if those effects were absent; this is skipped when
	/// under 2 lore.
	/// </summary>
	static void RecordStatusEffects(PlayerController player) {
		if (player == null || s_loreAvailableDuringSearch < 2) {
			return;
		}

		ModifierStatusBase.StatusEffectTypes totalStatusEffects;
		ModifierStatusBase[] statusMods;

		IEnumerable<UnitController> allUnits = player.GetAllUnits();
		if (allUnits != null) {
			foreach (UnitController unit in allUnits) {
				totalStatusEffects = ModifierStatusBase.StatusEffectTypes.Invalid;

				statusMods = unit.GetComponents<ModifierStatusBase>();
				if (statusMods != null && statusMods.Length > 0) {
					for (int i = 0; i < statusMods.Length; i++) {
						totalStatusEffects |= statusMods[i].StatusType;
					}

					_ignoreStatusMods.Add(ModifierIgnoreStatusEffects.Create(unit, totalStatusEffects, null));
				}
			}
		}
	}

	static void ReapplyStatusEffects() {
		// Destroys every recorded modifier and empties the list, so a second call does nothing.
		for (int i = 0; i < _ignoreStatusMods.Count; i++) {
			if (_ignoreStatusMods[i] != null) {
				_ignoreStatusMods[i].DestroyModifier();
			}
		}
		_ignoreStatusMods.Clear();
	}

	/// <summary>
	/// Hard and other levels always take the best score. Medium takes a random one of the best 3
	/// results, and Easy of the best 5 (Random upper bound taken as exclusive).
	/// </summary>
	static AIOrders ChooseBestOrders(List<AIOrders> sortedOrders, AIBaseLogic.AIDifficulty difficulty) {
		if (sortedOrders == null || sortedOrders.Count == 0) {
			DebugBehaviour.LogError("Giving invalid orders");
			return null;
		}
		// Stable, so on a tie the result found first stays ahead.
		sortedOrders = sortedOrders.OrderByDescending(orders => orders.Score).ToList();

		int randMax = 0;
		int choice = 0;
		switch (difficulty) {
			case AIBaseLogic.AIDifficulty.Medium:
				randMax = 3;
				// Mathf.Min keeps the index in range when fewer results exist; with 2 results,
				// Medium draws index 0 or 1.
				choice = FENVIBEXRandom.Random(0, Mathf.Min(randMax, sortedOrders.Count));
				break;
			case AIBaseLogic.AIDifficulty.Easy:
				randMax = 5;
				choice = FENVIBEXRandom.Random(0, Mathf.Min(randMax, sortedOrders.Count));
				break;
			default:
				break;
		}


		return sortedOrders[choice];
	}
}
