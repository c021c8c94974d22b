using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TNet;

public class NetworkMessageController : TNBehaviour
{
	private static NetworkMessageController _instance;
	private Queue<NetMessageBase> _msgQueue = new Queue<NetMessageBase>();

	#region Unity, Init, Destroy
    private void Awake()
    {
        // Keeps a single instance. A duplicate destroys only this component, not its GameObject.
        if (_instance != null && _instance != this)
        {
            Destroy(this);
            return;
        }

        _instance = this;
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            // This also stops any running queue processing and heartbeat loops.
            StopAllCoroutines();
            _instance = null;
        }
    }

    #endregion

    #region Networked Methods

	/// <summary>
	/// Receives the message across the network. If the message is not a priority message 
	/// adds it to the message queue and processes it. Otherwise performs the message
	/// via a coroutine.
	/// 
	/// </summary>
	/// <param name="msg">Message.</param>
    [RFC]
    void NetReceiveMessage(NetMessageBase msg)
    {
		// Any received message restarts the game's current timer.
		if (GameController.Instance != null)
		{
			GameController.Instance.ResetCurrentTimer();
		}

        // Priority messages start immediately and can overlap a queued message that is still
        // running.
        if (msg as NetPriorityMessageBase != null)
        {
			ConsoleNGUI.Log("Priority Message Received: "+msg);
            StartCoroutine(msg.CoroutineExecute());
        }
        else
        {
            _msgQueue.Enqueue(msg);
            // A count of 1 means no processor is running, because the running message stays at the
            // head until it finishes.
            if (_msgQueue.Count == 1)
            {
                StartCoroutine(CoroutineProcessMessages());
            }
        }
    }
	
    /// <summary>
    /// Resets the heartbeat timer for the local player if the message is received from the source player
    /// </summary>
    [RFC]
    void NetHeartbeat()
    {
        // Heartbeats are ignored once the game is over.
        if (GameController.Instance == null || GameController.Instance.IsGameOver) return;
        ConsoleNGUI.Log("Receiving Heartbeat...");
        GameController.Instance.ResetHeartbeat();
    }
	#endregion

    #region Utility

    /// <summary>
    /// Helper method to send a message via the Network Message Controller from wherever
    /// </summary>
    /// <param name="msg">Message.</param>
    public static void SendMessage(NetMessageBase msg, bool resetLocalTimer = true)
    {
        // Sends nothing outside a connected net game, without an instance, or for a null message.
        if (!NetworkController.IsNetGameConnected) { return; }
        if (_instance == null || msg == null) return;
		ConsoleNGUI.Log("SendingMessage: "+msg);

        // Reset the local player's timer before sending the message
        if (resetLocalTimer && NetworkGameTimer.SupportsTimer() && GameController.Instance.LocalPlayer != null)
	    {
		    NetworkGameTimer timer = NetworkGameTimer.GetTimerForPlayer(GameController.Instance.LocalPlayer.Data.ID);
            if (timer != null)
            {
                timer.ResetTimer();
            }
	    }

		// Target.Others means the sender never runs its own message through NetReceiveMessage.
		_instance.tno.Send("NetReceiveMessage", Target.Others, msg);
    }

    /// <summary>
    /// Called from the server to start the heartbeat coroutine
    /// </summary>
	public static void StartHeartbeat()
	{
		if (_instance != null)
		{
			// Each call starts another loop, so calling twice sends two heartbeats per interval.
			_instance.StartCoroutine(_instance.CoroutineHeartbeat());
		}
	}
	#endregion

	#region Coroutines

	/// <summary>
	/// Coroutines the process messages within the queue. 
	/// </summary>
	/// <returns>Coroutine</returns>
    IEnumerator CoroutineProcessMessages()
    {
        if (_msgQueue.Count == 0)
        {
		    ConsoleNGUI.Log("Unable to process next message, queue is empty");
            yield break;
        }

        while(_msgQueue.Count > 0)
        {
            // Peek rather than Dequeue, so the running message keeps the count above zero and no
            // second processor starts.
            NetMessageBase toProcess = _msgQueue.Peek();

			ConsoleNGUI.Log("Processing: "+toProcess);
            yield return StartCoroutine(toProcess.CoroutineExecute());
            _msgQueue.Dequeue();
        }

        yield break;
    }

    /// <summary>
    /// Sends a heartbeat message to the other player if the game is still running
    /// </summary>
    /// <returns></returns>
    IEnumerator CoroutineHeartbeat()
    {
        while (GameController.Instance != null && !GameController.Instance.IsGameOver)
        {
            ConsoleNGUI.Log("Sending Heartbeat...");

            tno.Send("NetHeartbeat", Target.Others);

            // One heartbeat every 3 seconds until the game is over or GameController is gone.
            yield return new WaitForSeconds(3f);
        }

        yield break;
    }
	#endregion
}
