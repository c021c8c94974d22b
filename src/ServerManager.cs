/*
 * A Unity component that connects to NetworkController.LobbyServerAddress on Start and routes
 * channel-list responses to RefreshChannels, which logs each open channel. Once a connection
 * succeeds, a coroutine asks the server for the channel list every five seconds. The coroutine is
 * kept in a field so a disconnect can stop it and clear it.
 */
using System;
using System.Net;
using System.IO;
using System.Collections;
using UnityEngine;

using TNet;

public class ServerManager : MonoBehaviour
{
    private IEnumerator retrieveChannelsRoutine;

	void Start ()
    {
        // The handler is registered before connecting, so responses to the polling requests have a
        // receiver.
        TNManager.SetPacketHandler(Packet.ResponseChannelList, RefreshChannels);
        Connect();
	}

	void Update ()
    {

	}

    private void Connect()
    {
        TNManager.Connect(NetworkController.LobbyServerAddress);
    }

    private IEnumerator CoroutineRetrieveChannels()
    {
        while (true)
        {
            // Each request is a bare RequestChannelList packet, with nothing written between
            // BeginSend and EndSend.
            TNManager.BeginSend(Packet.RequestChannelList);
            TNManager.EndSend();

            yield return new WaitForSeconds(5.0f);
        }
    }

    public void RefreshChannels(Packet response, BinaryReader reader, IPEndPoint source)
    {
        NetworkChannelList list = new NetworkChannelList();
        list.ReadFrom(reader);

        TNet.List<NetworkChannelList.Entry> openChan = list.list;

        Debug.Log("Open Channels : " + openChan.Count);
        for (int i = 0; i < openChan.Count; i++)
        {
            NetworkChannelList.Entry entry = openChan.Get(i);
            Debug.Log(entry.data.ToString());
        }
    }

    private void OnNetworkConnect(bool success, string error)
    {
        if (success)
        {
            Debug.Log("Connected to server");

            retrieveChannelsRoutine = CoroutineRetrieveChannels();
            StartCoroutine(retrieveChannelsRoutine);
        }
        else
        {
            Debug.Log("ERROR: " + error);
        }
    }

    private void OnNetworkDisconnect()
    {
        Debug.Log("Disconnected from server");
        // The field is null if no connection ever succeeded, and then only the log line runs.
        if (retrieveChannelsRoutine != null)
        {
            StopCoroutine(retrieveChannelsRoutine);
            retrieveChannelsRoutine = null;
        }
    }

    private void OnNetworkError()
    {
        Debug.Log("Network ERROR !");
    }
}
