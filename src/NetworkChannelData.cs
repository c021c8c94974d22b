/*
 * Holds a lobby channel's description (gold, mission type, faction, player name, build number and
 * status) and converts it to and from a '#'-separated string. The constructor accepts four, five
 * or six fields; null, empty input or any other count gives defaults. Serialize always writes six
 * fields and takes the build from Version.BuildNumber, not the stored value.
 */
using System.Text.RegularExpressions;
using UnityEngine;

public class NetworkChannelData
{
    private const string TOKEN = "#";

    public const string STATUS_OPEN = "open";
    public const string STATUS_PLAYING = "playing";
    public const string STATUS_ENDED = "ended";

    private int _gold;
    private int _missionTypeId;
    private string _playerName;
    private int _playerFaction;
    private string _buildVersion;
    private string _status;

    public NetworkChannelData(string data)
    {
        if (data == null || data == string.Empty)
        {
            LoadDefaults();
            return;
        }

        _buildVersion = Version.BuildNumber;

        // A player name containing '#' adds a field, so a six-field string becomes seven and falls
        // to defaults; a non-numeric value in any of the first three fields makes int.Parse throw
        // FormatException.
        string[] dataArray = Regex.Split(data, TOKEN);
        // Making compatible with previous encoded players names.
        if (dataArray.Length == 4)
        {
            _gold = int.Parse(dataArray[0]);
            _missionTypeId = int.Parse(dataArray[1]);
            _playerFaction = int.Parse(dataArray[2]);
            _playerName = dataArray[3];
            // Four-field strings carry no build or status: the build is set to a fixed string and
            // the status stays null.
            _buildVersion = "100000"; // Fake Build Number
        }
        // generic
        else if (dataArray.Length == 5)
        {
            _gold = int.Parse(dataArray[0]);
            _missionTypeId = int.Parse(dataArray[1]);
            _playerFaction = int.Parse(dataArray[2]);
            _playerName = dataArray[3];
            // Five-field strings carry no status, so it stays null; only LoadDefaults sets it to
            // open.
            _buildVersion = dataArray[4];
        }
        else if (dataArray.Length == 6)
        {
            _gold = int.Parse(dataArray[0]);
            _missionTypeId = int.Parse(dataArray[1]);
            _playerFaction = int.Parse(dataArray[2]);
            _playerName = dataArray[3];
            _buildVersion = dataArray[4];
            _status = dataArray[5];
        }
        else
        {
            LoadDefaults();
        }
    }

    private void LoadDefaults()
    {
        _gold = 0;
        _missionTypeId = -1;
        _playerFaction = 0;
        _playerName = "Loading ...";
        _buildVersion = Version.BuildNumber;
        _status = STATUS_OPEN;
    }

    public string Serialize()
    {
        // For example gold 100, mission 2, faction 1 and name "P1" give "100#2#1#P1#" followed by
        // the current build, then "#" and the status.
        return Gold + TOKEN + _missionTypeId + TOKEN + _playerFaction + TOKEN + _playerName + TOKEN + Version.BuildNumber + TOKEN + _status;
    }

    public Mission.TypeID MissionTypeId
    {
        // The stored integer is cast without a range check, so values such as the default -1 pass
        // through unchanged.
        get { return (Mission.TypeID)_missionTypeId; }
        set { _missionTypeId = (int)value; }
    }

    public Faction PlayerFaction
    {
        get { return (Faction)_playerFaction; }
        set { _playerFaction = (int)value; }
    }

    public string PlayerName
    {
        get { return _playerName; }
        set { _playerName = value; }
    }

    public string BuildNumber
    {
        get { return _buildVersion; }
    }

    public int Gold
    {
        get { return _gold; }
        set { _gold = value; }
    }
    
    public string Status
    {
        get { return _status; }
        set { _status = value; }
    }
    public override string ToString()
    {
        return "{Name: " + _playerName + ", Gold: " + _gold + ", Mission: " + _missionTypeId + ", Faction: " + _playerFaction + ", Build: " + _buildVersion + ", Status: " + _status + "}";
    }
}
