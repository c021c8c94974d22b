using UnityEngine;
using System.Xml.Linq;

/// <summary>
/// Base for all mission hexes; the default InitializeHex ignores its data.
/// </summary>
public abstract class MissionHexBase : MonoBehaviour
{
	public virtual void InitializeHex(XElement element)
	{

	} // end InitializeHex
} // end MissionHexBase
