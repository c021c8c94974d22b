/*
 * Starts or stops the network game timer of player PlayerId, depending on StartTimer. It does
 * nothing when that player has no timer, and it finishes immediately either way.
 */
using System.Collections;
using UnityEngine;

public class NetMessageTimer : NetMessageBase
{
	public int PlayerId;
	public bool StartTimer;

	public NetMessageTimer() { }

	public NetMessageTimer(int playerId, bool startTimer)
	{
		PlayerId = playerId;
		StartTimer = startTimer;
	}
	
	public override IEnumerator CoroutineExecute()
	{
		NetworkGameTimer timer = NetworkGameTimer.GetTimerForPlayer(PlayerId);
		
		if (timer != null)
		{
			if (StartTimer)
			{
				timer.StartTimer();
			}
			else
			{
				timer.StopTimer();
			}
		}

		yield break;
	}
}
