using System.Xml.Linq;

/// <summary>
/// One unit type of an army: how many of it may still be deployed and what each costs. The
/// campaign army keeps one per type it owns (saved as an ArmyUnit element); a player in battle
/// keeps one per type the mission lets it deploy.
/// </summary>
public class PlayerArmyUnit
{
	#region Constants

	private const string kElementArmyUnit = "ArmyUnit";
	private const string kAttributeQty = "qty";
	private const string kAttributeCost = "cost";

	#endregion

	#region Data

	public UnitData.UnitType Type;
	public int Qty;
	public int Cost;

	/// <summary>
	/// The player whose army holds this entry; 0 for an entry of the campaign army.
	/// </summary>
	public int PlayerID;

	#endregion

	public PlayerArmyUnit(UnitData.UnitType type, int qty, int cost)
	{
		Type = type;
		Qty = qty;
		Cost = cost;
	}

	public UnitData.UnitType UnitType
	{
		get { return Type; }
	}

	#region Serialization

	/// <summary>
	/// The unit type as the element's text, quantity and cost as attributes:
	/// &lt;ArmyUnit qty="4" cost="4"&gt;Daqan_CitadelGuard&lt;/ArmyUnit&gt;.
	/// </summary>
	public XElement Serialize()
	{
		return new XElement(kElementArmyUnit,
			new XAttribute(kAttributeQty, Qty),
			new XAttribute(kAttributeCost, Cost),
			Type.ToString());
	}

	/// <summary>
	/// Null for an unknown unit type. A missing or unreadable quantity gives 0, a missing cost the
	/// unit type's default cost.
	/// </summary>
	public static PlayerArmyUnit Deserialize(XElement element)
	{
		if (element == null)
		{
			return null;
		}

		UnitData.UnitType type = UnitData.UnitTypeParseString(element.Value);
		if (type == UnitData.UnitType.Invalid)
		{
			DebugBehaviour.LogWarning("PlayerArmyUnit.Deserialize - Unknown unit type: " + element.Value);
			return null;
		}

		int qty = 0;
		XAttribute qtyAttribute = element.Attribute(kAttributeQty);
		if (qtyAttribute != null)
		{
			int.TryParse(qtyAttribute.Value, out qty);
		}

		int cost = UnitData.GetDefaultCostForUnitType(type);
		XAttribute costAttribute = element.Attribute(kAttributeCost);
		if (costAttribute != null && !int.TryParse(costAttribute.Value, out cost))
		{
			cost = UnitData.GetDefaultCostForUnitType(type);
		}

		return new PlayerArmyUnit(type, qty, cost);
	}

	#endregion

	public override string ToString()
	{
		return string.Format("[PlayerArmyUnit: Type={0}, Qty={1}, Cost={2}, PlayerID={3}]", Type, Qty, Cost, PlayerID);
	}
}
