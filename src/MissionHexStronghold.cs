/*
 * Reads the defender and attacker player ids from the hex's XML element.
 */
using System;
using System.Xml.Linq;

public class MissionHexStronghold : MissionHexDestroy
{
	/// <summary>
	/// Each id stays -1 when its attribute is absent or does not parse as an integer.
	/// </summary>
	private int _defenderId = -1;
    public int DefenderId { get { return _defenderId; } }

	private int _attackerId = -1;
	public int AttackerId { get { return _attackerId; } }

	/// <summary>
	/// The two attributes are read on their own, so one can be set while the other keeps -1.
	/// </summary>
	public override void InitializeHex(XElement element)
	{
		int id;
		XAttribute attr = element.Attribute("defenderId");
		if (attr != null && int.TryParse(attr.Value, out id))
		{
			_defenderId = id;
		}

		attr = element.Attribute("attackerId");
		if (attr != null && int.TryParse(attr.Value, out id))
		{
			_attackerId = id;
		}
	} // end InitializeHex

} // end class
