using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fetches the latest published build number once and exposes it statically for all callers.
/// </summary>
public class CheckOnlineVersion : MonoBehaviour 
{
	private const int MAX_RETRIES = 10;

	private string _url = "http://ls1.gamehost.example/battlelore/prod/version.txt";
	private static string _buildNumber = null;
	private static bool _versionReady = false;

	int tries = 0;

	void Start()
	{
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
			yield return new WaitForSeconds(2*tries);
			StartCoroutine(CoroutineRetrieveLatestVersion());
		}
	}
}
