/*
 * Checks two game instances for de-sync. The sender takes a snapshot of the RNG count, both
 * players' scores, lore hands, lore counts and unit lists through the Serialize helpers. The
 * receiver runs CoroutineExecute, works out the same values from its own GameController and
 * compares them through the Audit methods. Each mismatch is logged to ConsoleNGUI through
 * LogDeSync, and any failure opens the console once all checks have run. Units travel as a flat
 * uint array that SerializeUnitInfo writes and AuditUnits reads, so the two must change together.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class NetMessageSyncPlayer : NetMessageBase
{
    public LoreCardID[] Player0LoreHand;
    public LoreCardID[] Player1LoreHand;
    /// <summary>
    /// Scores and lore counts hold -1 when the sender could not find that player, since
    /// SerializeScore and SerializeLore return -1 in that case.
    /// </summary>
    public int Player0LoreCount;
    public int Player1LoreCount;
    /// <summary>
    /// Unit snapshot for each player: element 0 is the unit count, followed by four values per
    /// unit; null when the sender could not find the player.
    /// </summary>
    public uint[] Player0UnitInfo;
    public uint[] Player1UnitInfo;
    public int Player0Score;
    public int Player1Score;
    public int RemoteRNG;

    public NetMessageSyncPlayer() { }

    /// <summary>
    /// Fills every field from the same Serialize helpers that CoroutineExecute runs on the
    /// receiving side, so equal game states yield equal values.
    /// </summary>
    public NetMessageSyncPlayer(bool startLoreGen)
    {
        RemoteRNG = FENVIBEXRandom.Count;
        Player0Score = SerializeScore(0);
        Player1Score = SerializeScore(1);
        Player0LoreHand = SerializeLoreCardHand(0);
        Player1LoreHand = SerializeLoreCardHand(1);
        Player0LoreCount = SerializeLore(0);
        Player1LoreCount = SerializeLore(1);
        Player0UnitInfo = SerializeUnitInfo(0);
        Player1UnitInfo = SerializeUnitInfo(1);
    }

    public override IEnumerator CoroutineExecute()
    {
        GameController gc = GameController.Instance;
        if (gc == null)
        {
            ConsoleNGUI.Log("NetMessageSyncPlayer.CoroutineExecute(): Could not locate GameController");
            yield break;
        }

        bool auditResult = true;

        int localRNG = FENVIBEXRandom.Count;
        auditResult = auditResult && AuditRNG(gc.LocalPlayer.Data.ID, localRNG, RemoteRNG);

        int player0Score = SerializeScore(0);
        int player1Score = SerializeScore(1);
        // Each audit call sits before the && so it always runs and logs its own mismatches, even
        // after an earlier check has failed; swapping the operands would skip the later audits.
        auditResult = AuditScore(0, player0Score, Player0Score) && auditResult;
        auditResult = AuditScore(1, player1Score, Player1Score) && auditResult;

        LoreCardID[] player0LoreCards = SerializeLoreCardHand(0);
        LoreCardID[] player1LoreCards = SerializeLoreCardHand(1);
        auditResult = AuditLoreHand(0, player0LoreCards, Player0LoreHand) && auditResult;
        auditResult = AuditLoreHand(1, player1LoreCards, Player1LoreHand) && auditResult;

        int player0LoreCount = SerializeLore(0);
        int player1LoreCount = SerializeLore(1);
        auditResult = AuditLoreCount(0, player0LoreCount, Player0LoreCount) && auditResult;
        auditResult = AuditLoreCount(1, player1LoreCount, Player1LoreCount) && auditResult;

        // Units are not serialized locally here; AuditUnits reads this side's units itself.
        auditResult = AuditUnits(0, Player0UnitInfo) && auditResult;
        auditResult = AuditUnits(1, Player1UnitInfo) && auditResult;

        // Any failed check opens the console so the logged de-sync lines are visible.
        if (!auditResult)
        {
            ConsoleNGUI.Log("Audit FAILED");
            ConsoleNGUI.Show(true);
        }
        else
        {
            ConsoleNGUI.Log("Audit SUCCESS");
        }
    }

    /// <summary>
    /// Returns false for a missing or malformed array, a missing local player or any mismatch in a
    /// unit. Units are matched by UID, so the order of the HashSet on either side does not matter.
    /// </summary>
    private static bool AuditUnits(int playerId, uint[] theirUnits)
    {
        if (theirUnits == null || theirUnits.Length == 0)
        {
            LogDeSync(string.Format("Player Id: {0}, Null Units array detected", playerId));
            return false;
        }

        // A valid array has one count element plus four per unit: two units give length 9, and (9
        // - 1) % 4 == 0 passes, while length 7 fails.
        if ((theirUnits.Length - 1) % 4 != 0)
        {
            LogDeSync(string.Format("Player Id: {0}, Units array has unexpected length: {1}", playerId, theirUnits.Length));
            return false;
        }

        PlayerController player = GetPlayerForId(playerId);
        if (player == null)
        {
            return false;
        }

        HashSet<UnitController> ourUnits = player.GetAllUnits();
        // With no local unit set, the audit passes only if the sender reported zero units.
        if (ourUnits == null)
        {
            if (theirUnits[0] == 0)
            {
                return true;
            }
            LogDeSync(string.Format("Player Id: {0}, Unit counts do not match. Ours: {1}, Theirs: {2}", playerId, 0, theirUnits[0]));
            return false;
        }

        if (ourUnits.Count != theirUnits[0])
        {
            LogDeSync(string.Format("Player Id: {0}, Unit counts do not match. Ours: {1}, Theirs: {2}", playerId, ourUnits.Count, theirUnits[0]));
        }

        bool mismatchFound = false;
        UnitController ourUnit = null;

        uint curUID = 0;
        UnitData.UnitType curUnitType = UnitData.UnitType.Invalid;
        int curHealth = 0;
        HexController curHex = null;

        // Each pass reads four values, three through i++ in the body and one through the loop's
        // own i++. For length 9, i takes the values 1 and 5; at i = 9 the test 9 + 3 < 9 ends the
        // loop.
        for (int i = 1; i + 3 < theirUnits.Length; i++)
        {
            curUID = theirUnits[i++];
            curUnitType = (UnitData.UnitType)theirUnits[i++];
            curHealth = (int)theirUnits[i++];
            // The fourth value is the index written by HexBoard.GetNetIndex1D, turned back into a
            // hex for comparison.
            curHex = HexBoard.GetHex(theirUnits[i]);
            ourUnit = ourUnits.FirstOrDefault(unit => unit.UID == curUID);
            if (ourUnit == null)
            {
                mismatchFound = true;
                LogDeSync(string.Format("Player Id: {0}, Unable to find unit UID: {1}", playerId, curUID));
                // A unit that cannot be found skips its type, health and hex checks.
                continue;
            }

            if (ourUnit.UnitData.UnitID != curUnitType)
            {
                mismatchFound = true;
                LogDeSync(string.Format("Player Id: {0}, Unit Type does not match. Ours: {1}, Theirs: {2}", playerId, ourUnit.UnitData.UnitID, curUnitType));
            }
            if (ourUnit.UnitData.CurrentHP != curHealth)
            {
                mismatchFound = true;
                LogDeSync(string.Format("Player Id: {0}, Unit Health does not match. Ours: {1}, Theirs: {2}", playerId, ourUnit.UnitData.CurrentHP, curHealth));
            }
            if (ourUnit.CurrentHex != curHex)
            {
                mismatchFound = true;
                LogDeSync(string.Format("Player Id: {0}, Unit Current Hex does not match. Ours: {1}, Theirs: {2}", playerId, ourUnit.CurrentHex, curHex));
            }
        }

        return !mismatchFound;
    }

    private static bool AuditLoreCount(int playerId, int ourLoreCount, int theirLoreCount)
    {
        if (ourLoreCount != theirLoreCount)
        {
            LogDeSync(string.Format("Player Id: {0}, Our Lore Count: {1}, Their Lore Count: {2}", playerId, ourLoreCount, theirLoreCount));
            return false;
        }
        return true;
    }

    private static bool AuditScore(int playerId, int ourScore, int theirScore)
    {
        if (ourScore != theirScore)
        {
            LogDeSync(string.Format("Player Id: {0}, Our Score: {1}, Their Score: {2}", playerId, ourScore, theirScore));
            return false;
        }
        return true;
    }

    private static bool AuditLoreHand(int playerId, LoreCardID[] ourHand, LoreCardID[] theirHand)
    {
        // A hand that is null on only one side counts as a mismatch.
        if ((ourHand == null && theirHand != null) || (ourHand != null && theirHand == null))
        {
            LogDeSync(string.Format("Player Id: {0}, Null Lore hand detected", playerId));
            return false;
        }

        if (ourHand.Length != theirHand.Length)
        {
            LogDeSync(string.Format("Player Id: {0}, Our Length: {1}, Their Length: {2}", playerId, ourHand.Length, theirHand.Length));
            return false;
        }

        bool mismatchFound = false;
        // Cards are compared position by position, so the same cards in a different order are
        // reported as mismatches.
        for (int i = 0; i < ourHand.Length; i++)
        {
            if (ourHand[i] != theirHand[i])
            {
                mismatchFound = true;
                LogDeSync(string.Format("Player Id: {0}, Lore card at index {1} mismatch.  Ours: {2}, Theirs: {3}",
                                        playerId, i, ourHand[i], theirHand[i]));
            }
        }
        return !mismatchFound;
    }

    private static bool AuditRNG(int playerId, int ourRNG, int theirRNG)
    {
        if (ourRNG != theirRNG)
        {
            LogDeSync(string.Format("Player Id: {0}, Our RNG: {1}, Their RNG: {2}", playerId, ourRNG, theirRNG));
            return false;
        }
        return true;
    }

    private static void LogDeSync(string message)
    {
        ConsoleNGUI.Log("De-Sync detected: " + message);
    }

    /// <summary>
    /// Returns -1 for a missing player, so the score check still passes when neither side can find
    /// that player.
    /// </summary>
    private static int SerializeScore(int playerId)
    {
        PlayerController pc = GetPlayerForId(playerId);
        if (pc == null)
        {
            return -1;
        }
        return pc.Data.Score;
    }

    private static int SerializeLore(int playerId)
    {
        PlayerController pc = GetPlayerForId(playerId);
        if (pc == null)
        {
            return -1;
        }
        return pc.Data.LoreCount;
    }

    /// <summary>
    /// Returns null when the player or the hand is missing; an empty slot becomes
    /// LoreCardID.INVALID, so the array keeps the hand's length.
    /// </summary>
    private static LoreCardID[] SerializeLoreCardHand(int playerId)
    {
        PlayerController pc = GetPlayerForId(playerId);
        if (pc == null)
        {
            return null;
        }

        LoreCardBase[] lores = pc.GetLoreHand();
        if (lores == null)
        {
            return null;
        }

        LoreCardID[] data = new LoreCardID[lores.Length];
        for (int i = 0; i < lores.Length; i++)
        {
            data[i] = lores[i] != null ? lores[i].ID : LoreCardID.INVALID;
        }
        return data;
    }

    /// <summary>
    /// Returns null for a missing player, which AuditUnits logs as a null units array; a null unit
    /// set becomes a one-element array holding 0.
    /// </summary>
    private static uint[] SerializeUnitInfo(int playerId)
    {
        PlayerController pc = GetPlayerForId(playerId);
        if (pc == null)
        {
            return null;
        }

        HashSet<UnitController> units = pc.GetAllUnits();
        if (units == null)
        {
            return new uint[1]; //Element 0 of every unit serialization is the number of units
        }
        uint[] data = new uint[1 + (units.Count * 4)]; //Element 0 of every unit serialization is the number of units
        data[0] = (uint)units.Count;
        int dataIndex = 1;
        // Writes UID, unit type, current HP and hex net index in that order, the same order
        // AuditUnits reads them back.
        foreach (UnitController unit in units)
        {
            data[dataIndex++] = unit.UID;
            data[dataIndex++] = (uint)unit.UnitData.UnitID;
            data[dataIndex++] = (uint)unit.UnitData.CurrentHP;
            data[dataIndex++] = HexBoard.GetNetIndex1D(unit.CurrentHex);
        }

        return data;
    }

    /// <summary>
    /// Logs when no player has this id; callers then return -1, null or false.
    /// </summary>
    private static PlayerController GetPlayerForId(int playerId)
    {
        PlayerController player = GameController.Instance.GetPlayerForID(playerId);
        if (player == null)
        {
            ConsoleNGUI.Log("Unable to locate player for id: " + playerId);
        }
        return player;
    }
}
