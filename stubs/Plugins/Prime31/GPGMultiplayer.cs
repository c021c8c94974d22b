// Stand-in for the Prime31 Google Play Games plug-in's GPGMultiplayer: real-time rooms. The service is
// not here: nobody is signed in and there are no rooms, so the calls return at once and find nothing.

using System.Collections.Generic;

namespace Prime31
{
	public static class GPGMultiplayer
	{
		/// <summary>Show the screen that picks opponents: there is no service to show it.</summary>
		public static void showPlayerSelector (int minPlayers, int maxPlayers, int variant) { }

		/// <summary>Join the room of an invitation: there are no invitations.</summary>
		public static void joinRoomWithInvitation (string invitationId) { }

		/// <summary>Show the room's waiting screen: there is no room.</summary>
		public static void showWaitingRoom (int minParticipantsToStart) { }

		/// <summary>Show the received invitations: there are none.</summary>
		public static void showInvitationInbox () { }

		/// <summary>Leave the current room: there is none.</summary>
		public static void leaveRoom () { }

		/// <summary>Send a message to everyone in the room: there is no room.</summary>
		public static void sendReliableRealtimeMessageToAll (byte[] message) { }

		/// <summary>The local player's id in the room, or null: there is no room.</summary>
		public static string getCurrentPlayerParticipantId ()
		{
			return null;
		}

		/// <summary>The room's participants: none.</summary>
		public static List<GPGMultiplayerParticipant> getParticipants (bool excludeLocalPlayer)
		{
			return new List<GPGMultiplayerParticipant>();
		}
	}
}
