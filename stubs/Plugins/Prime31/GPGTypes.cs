// Stand-in for the Prime31 Google Play Games plug-in's data types: rooms, participants, player info,
// and the room-status and toast-placement enums, with the members the project's code reads.

namespace Prime31
{
	public class GPGRoom
	{
		public string roomId;
		public string creatorId;
	}

	public class GPGMultiplayerParticipant
	{
		public string participantId;
	}

	public class GPGPlayerInfo
	{
		public string name;
	}

	/// <summary>
	/// Status of a room update; the code only logs it.
	/// </summary>

	public enum GPGRoomUpdateStatus
	{
	}

	public enum GPGToastPlacement
	{
		TOP,
	}
}
