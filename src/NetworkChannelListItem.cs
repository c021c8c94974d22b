using UnityEngine;

/// <summary>
/// One row of the online lobby browser: a game on the lobby server, under the columns the browser
/// sorts by. Games already playing are listed but cannot be joined.
/// </summary>
public class NetworkChannelListItem : MonoBehaviour
{
	public UILabel LblName;
	public UILabel LblGold;
	public UILabel LblMode;
	public UILabel LblBattlefield;
	public UISprite ButtonJoin;

	public System.Action<NetworkChannelListItem> Join = delegate(NetworkChannelListItem obj){};

	private NetworkChannelList.Entry _model;
	public NetworkChannelList.Entry Model { get { return _model; } }

	/// <summary>
	/// Shows the entry; the index names the row, so the grid keeps the list's order.
	/// </summary>
	public void Load(NetworkChannelList.Entry entry, int index)
	{
		_model = entry;
		gameObject.name = index.ToString("D3");

		LblName.text = entry.data.PlayerName;
		LblGold.text = entry.data.Gold.ToString();
		LblMode.text = Mission.GetMissionTitle(entry.data.MissionTypeId);
		LblBattlefield.text = Mission.GetMissionLocation(entry.data.MissionTypeId);
		ButtonJoin.gameObject.SetActive(entry.data.Status == NetworkChannelData.STATUS_OPEN);
	}

	public void OnButtonJoin()
	{
		Join(this);
	}
}
