using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// Present on a unit while it is activated (ordered by a command card) this turn. It holds what the
/// unit has done since: moved, attacked, advanced, killed. UnitController adds it in ActivateUnit
/// and removing it ends the activation.
/// </summary>
public class UnitActivation : MonoBehaviour
{
	#region Fields

	/// <summary>
	/// An activated unit gets one attack; multi-attack modifiers add theirs on top.
	/// </summary>
	private const int kDefaultAttacks = 1;

	private const string kActivatedElement = "Activated";
	private const string kAttacksRemainingElement = "AttacksRemaining";
	private const string kMovedElement = "MovedDuringMovementPhase";
	private const string kAttackedElement = "AttackedDuringCombatPhase";
	private const string kAdvancedElement = "AdvancedDuringCombat";
	private const string kKilledEnemyElement = "KilledEnemyDuringCombat";

	/// <summary>
	/// The player whose order activated the unit.
	/// </summary>
	public PlayerController Owner;

	public int AttacksRemaining = kDefaultAttacks;

	public bool MovedDuringMovementPhase;

	public bool AttackedDuringCombatPhase;

	public bool AdvancedDuringCombat;

	public bool KilledEnemyDuringCombat;

	#endregion

	#region Serialization

	/// <summary>
	/// The element UnitController.LoadNewUnit looks for to activate a loaded unit again. The owner
	/// is not written; ActivateUnit sets it from the unit's player.
	/// </summary>
	public XElement Serialize()
	{
		return new XElement(kActivatedElement,
			new XElement(kAttacksRemainingElement, AttacksRemaining),
			new XElement(kMovedElement, MovedDuringMovementPhase),
			new XElement(kAttackedElement, AttackedDuringCombatPhase),
			new XElement(kAdvancedElement, AdvancedDuringCombat),
			new XElement(kKilledEnemyElement, KilledEnemyDuringCombat));
	}

	public void Deserialize(XElement element)
	{
		AttacksRemaining = (int)element.Element(kAttacksRemainingElement);
		MovedDuringMovementPhase = (bool)element.Element(kMovedElement);
		AttackedDuringCombatPhase = (bool)element.Element(kAttackedElement);
		AdvancedDuringCombat = (bool)element.Element(kAdvancedElement);
		KilledEnemyDuringCombat = (bool)element.Element(kKilledEnemyElement);
	}

	#endregion
}
