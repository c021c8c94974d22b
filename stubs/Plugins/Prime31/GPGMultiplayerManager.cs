// Stand-in for the Prime31 Google Play Games plug-in's GPGMultiplayerManager: the room and invitation
// events. With no service, none of them is ever raised; they exist for the code to subscribe to.

using System;

namespace Prime31
{
	public static class GPGMultiplayerManager
	{
		public static event Action<GPGRoom, GPGRoomUpdateStatus> onRoomCreatedEvent;
		public static event Action<GPGRoom> onRoomConnectingEvent;
		public static event Action<GPGRoom, GPGRoomUpdateStatus> onRoomConnectedEvent;
		public static event Action<GPGRoom, GPGRoomUpdateStatus> onJoinedRoomEvent;
		public static event Action onLeftRoomEvent;
		public static event Action<string> onPeerJoinedEvent;
		public static event Action<bool> onWaitingRoomCompletedEvent;
		public static event Action<string, byte[]> onRealTimeMessageReceivedEvent;
		public static event Action<string> onInvitationReceivedEvent;
		public static event Action<string> onInvitationRemovedEvent;
		public static event Action<bool> onInvitationInboxCompletedEvent;
		public static event Action<bool> onInvitePlayersCompletedEvent;
	}
}
