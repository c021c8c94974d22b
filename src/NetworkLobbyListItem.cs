/*
 * List row for one server-list lobby. Load splits the entry name on '@' and reads the last piece
 * as the game version. The join button is enabled only when that version equals
 * Version.RawVersion. The remaining pieces are shown together as the lobby name. OnButtonJoin
 * passes this row to Join.
 */
using UnityEngine;
using System;
using System.Text;

public class NetworkLobbyListItem : MonoBehaviour 
{
	public static char kNetLobbyDelim = '@';

	public UILabel LblName;
	public UILabel LblError;
	public UISprite ButtonJoin;

	/// <summary>
	/// It starts as an empty delegate, so OnButtonJoin can call it with no listener attached.
	/// </summary>
	public System.Action<NetworkLobbyListItem> Join = delegate(NetworkLobbyListItem obj){};
	
	private TNet.ServerList.Entry _model;
	public TNet.ServerList.Entry Model { get { return _model; } }

	/// <summary>
	/// Load the specified lobby entry.
	/// </summary>
	/// <param name="lobby">Lobby entry</param>
	public bool Load(TNet.ServerList.Entry lobby)
	{
		_model = lobby;
		string[] strPieces = lobby.name.Split(kNetLobbyDelim);

		if (strPieces.Length < 2)
		{
			DebugBehaviour.Log("Unable to parse game name: "+lobby.name);
			ButtonJoin.gameObject.SetActive(false);
			LblError.gameObject.SetActive(true);
			LblError.text = Localization.Get("UI_NetLobby_InvalidGame");
		}

		string strGameVersion = strPieces[strPieces.Length - 1];
		if (strGameVersion != Version.RawVersion)
		{
			ButtonJoin.gameObject.SetActive(false);
			LblError.gameObject.SetActive(true);
			LblError.text = Localization.Get("UI_NetLobby_VersionMismatch");
		}
		else
		{
			LblError.gameObject.SetActive(false);
			ButtonJoin.gameObject.SetActive(true);
		}

		StringBuilder builder = new StringBuilder();
		// The last piece is excluded and the rest are joined without the delimiter. For example,
		// "A@B@V" shows "AB" with version "V".
		for (int i = 0; i < strPieces.Length - 1; i++ )
		{
			builder.Append(strPieces[i]);
		}

		LblName.text = builder.ToString();

		return true;
	}

	public void OnButtonJoin()
	{
		Join(this);
	}
}
