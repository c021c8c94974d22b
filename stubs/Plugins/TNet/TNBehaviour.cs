// Stand-in for the TNet networking plug-in's TNBehaviour: a MonoBehaviour with the TNObject it sends RFCs through.

using UnityEngine;

[RequireComponent(typeof(TNObject))]
public abstract class TNBehaviour : MonoBehaviour
{
	private TNObject _tno;

	/// <summary>
	/// The TNObject of this GameObject.
	/// </summary>

	public TNObject tno
	{
		get
		{
			if (_tno == null) _tno = GetComponent<TNObject>();
			return _tno;
		}
	}
}
