using UnityEngine;

/// <summary>
/// Holds an authentication callback with an empty body.
/// </summary>
public class GooglePlayController : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		
	}

    public void OnAuthenticationSucceeded( string user_id )
    {
		
    }
}
