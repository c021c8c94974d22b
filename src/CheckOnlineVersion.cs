/*
 * Fetches a build number as text from a URL, read from PlayerPrefs at Start, and publishes it
 * through static members, so other code can poll IsVersionReady before reading BuildNumber. A
 * failed request is retried in a fresh coroutine after a growing delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CheckOnlineVersion : MonoBehaviour 
{
	private const int MAX_RETRIES = 10;
	/// <summary>
	/// The setting (PlayerPrefs) that names the version file's URL; unless it is changed, this machine.
	/// </summary>
	private const string kKeyVersionUrl = "Network_VersionUrl";

	private string _url = "http://127.0.0.1:5126/version.txt";
	private static string _buildNumber = null;
	private static bool _versionReady = false;

	int tries = 0;

	void Start()
	{
		_url = PlayerPrefs.GetString(kKeyVersionUrl, _url);
		StartCoroutine(CoroutineRetrieveLatestVersion());
	}

	public static string BuildNumber
	{
		get
		{
			return _buildNumber;
		}
	}

	public static bool IsVersionReady
	{
		get
		{
			return _versionReady;
		}
	}
	
	public IEnumerator CoroutineRetrieveLatestVersion()
	{
		Debug.Log ("Checking version number !");
		
		WWW www = new WWW (_url);
		yield return www;
		if(string.IsNullOrEmpty(www.error))
		{
			_buildNumber = www.text.Trim (); 
			_versionReady = true;
		}
		else if(tries < MAX_RETRIES && !_versionReady)
		{
			tries++;
			// The delay grows linearly with tries: the first retry waits 2 s and the tenth waits
			// 20 s, about 110 s in all before it stops.
			yield return new WaitForSeconds(2*tries);
			StartCoroutine(CoroutineRetrieveLatestVersion());
		}
	}
}
