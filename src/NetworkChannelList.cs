using System.IO;

/// <summary>
/// The open games of the online lobby server, read from its channel list reply, and the orders the
/// browser lists them in. Choosing the same order again turns its direction round.
/// </summary>
public class NetworkChannelList
{
	#region Nested Types

	public enum OrderBy
	{
		NAME,
		GOLD,
		MODE,
		BATTLE
	}

	/// <summary>
	/// One channel (game) on the server.
	/// </summary>
	public class Entry
	{
		public int id;
		public NetworkChannelData data;
	}

	#endregion

	#region Fields

	private static OrderBy _orderBy = OrderBy.GOLD;
	private static bool _isDescending = false;

	public TNet.List<Entry> list = new TNet.List<Entry>();

	#endregion

	#region Reading

	/// <summary>
	/// Reads the reply to a channel list request: the count, then each channel's id, player
	/// count, player limit, password flag and data text. The browser uses the id and the data.
	/// </summary>
	public void ReadFrom(BinaryReader reader)
	{
		list.Clear();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			Entry entry = new Entry();
			entry.id = reader.ReadInt32();
			reader.ReadInt32();
			reader.ReadInt32();
			reader.ReadBoolean();
			entry.data = new NetworkChannelData(reader.ReadString());
			list.Add(entry);
		}
	}

	#endregion

	#region Ordering

	public static void OrderingBy(OrderBy order)
	{
		_isDescending = (order == _orderBy) ? !_isDescending : false;
		_orderBy = order;
	}

	public static int CompareByHost(Entry left, Entry right)
	{
		return Direction(string.Compare(left.data.PlayerName, right.data.PlayerName, System.StringComparison.OrdinalIgnoreCase));
	}

	public static int CompareByGold(Entry left, Entry right)
	{
		return Direction(left.data.Gold.CompareTo(right.data.Gold));
	}

	/// <summary>
	/// The mode of a game is its mission's title.
	/// </summary>
	public static int CompareByMode(Entry left, Entry right)
	{
		return Direction(string.Compare(Mission.GetMissionTitle(left.data.MissionTypeId), Mission.GetMissionTitle(right.data.MissionTypeId), System.StringComparison.CurrentCultureIgnoreCase));
	}

	/// <summary>
	/// The battlefield of a game is its mission's location.
	/// </summary>
	public static int CompareByBattlefield(Entry left, Entry right)
	{
		return Direction(string.Compare(Mission.GetMissionLocation(left.data.MissionTypeId), Mission.GetMissionLocation(right.data.MissionTypeId), System.StringComparison.CurrentCultureIgnoreCase));
	}

	private static int Direction(int comparison)
	{
		return _isDescending ? -comparison : comparison;
	}

	#endregion
}
