/*
 * Stops every network game timer, then ends the game through GameController.TimeoutGame for the
 * player id given at construction.
 */
using System.Collections;

public class NetMessageTimeout : NetPriorityMessageBase
{
    public readonly int PlayerIdTimeout;

    public NetMessageTimeout() { }
    public NetMessageTimeout(int playerIdTimeout)
    {
        PlayerIdTimeout = playerIdTimeout;
    }

    public override IEnumerator CoroutineExecute()
    {
        NetworkGameTimer.StopAllTimers();
        GameController.Instance.TimeoutGame(PlayerIdTimeout);
        yield break;
    }
}
