using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the terrain that the map data puts on a hex. Each kind lives as a component on the
/// hex's GameObject (HexBoardFactory adds it); the hex reads CanEnter, StopsMovement and BlocksLOS
/// for movement, retreats and line of sight. Terrain with a combat rule hands its modifiers to the
/// unit that stands on the hex and takes them back when the unit leaves, so abilities that block
/// or change terrain modifiers (ModifierIgnoreTerrainMods, UnitAbilityBanditForest) see them on
/// the unit with this terrain as their source.
/// </summary>
public abstract class TerrainBase : MonoBehaviour, IModifierSource
{
	#region Constants

	private const string kTypePrefix = "Terrain";

	#endregion

	#region Members

	private HexController _hex;
	private UnitController _unitOnHex;
	private List<ModifierBase> _unitModifiers = new List<ModifierBase>();

	#endregion

	#region Terrain Rules

	/// <summary>
	/// False when no unit may stand on the hex (flying units pass over it unless it is invalid).
	/// </summary>
	public abstract bool CanEnter { get; }

	/// <summary>
	/// True when a unit entering the hex must end its move there.
	/// </summary>
	public abstract bool StopsMovement { get; }

	/// <summary>
	/// True when the hex blocks line of sight across it.
	/// </summary>
	public abstract bool BlocksLOS { get; }

	/// <summary>
	/// The hex this terrain lies on.
	/// </summary>
	protected HexController Hex
	{
		get { return _hex; }
	}

	/// <summary>
	/// The kind's name without the "Terrain" prefix, e.g. "Forest"; it names the terrain's
	/// localization keys and icon, as it names its 3D model in HexBoardFactory.
	/// </summary>
	protected string TerrainName
	{
		get
		{
			string typeName = GetType().Name;
			return typeName.StartsWith(kTypePrefix) ? typeName.Substring(kTypePrefix.Length) : typeName;
		}
	}

	#endregion

	#region MonoBehaviour

	protected virtual void Awake()
	{
		_hex = GetComponent<HexController>();
		if (_hex == null)
		{
			DebugBehaviour.LogWarning("Terrain placed on an object without a hex: " + gameObject);
			return;
		}

		_hex.UnitEnter += OnUnitEnter;
		_hex.UnitExit += OnUnitExit;

		// A unit already on the hex when the terrain is laid gets the terrain's rule at once.
		if (!_hex.Data.IsEmpty)
		{
			OnUnitEnter(_hex.Data.CurrentUnit);
		}
	}

	protected virtual void OnDestroy()
	{
		if (_hex != null)
		{
			_hex.UnitEnter -= OnUnitEnter;
			_hex.UnitExit -= OnUnitExit;
		}

		// A razed or cleaned terrain takes its modifiers back from the unit still standing on it.
		RemoveUnitModifiers();
	}

	#endregion

	#region Unit Modifiers

	/// <summary>
	/// Adds to createdMods the modifiers this terrain gives a unit standing on it. Terrain without
	/// a combat rule gives none.
	/// </summary>
	protected virtual void CreateUnitModifiers(UnitController unit, List<ModifierBase> createdMods)
	{
	}

	/// <summary>
	/// Gives the unit on the hex this terrain's modifiers, replacing any it gave before.
	/// </summary>
	public void ApplyEnterEffect(UnitController unit)
	{
		RemoveUnitModifiers();
		if (unit == null)
		{
			return;
		}

		_unitOnHex = unit;
		CreateUnitModifiers(unit, _unitModifiers);
	}

	private void RemoveUnitModifiers()
	{
		// Copied first: destroying a modifier calls back ModifierDestroyed, which edits the list.
		List<ModifierBase> toRemove = new List<ModifierBase>(_unitModifiers);
		_unitModifiers.Clear();
		_unitOnHex = null;

		foreach (ModifierBase mod in toRemove)
		{
			if (mod != null)
			{
				mod.DestroyModifier();
			}
		}
	}

	private void OnUnitEnter(UnitController unit)
	{
		ApplyEnterEffect(unit);
	}

	private void OnUnitExit(UnitController unit)
	{
		if (unit == _unitOnHex)
		{
			RemoveUnitModifiers();
		}
	}

	#endregion

	#region IModifierSource

	public virtual string IconSpriteName
	{
		get { return "icon_" + TerrainName; }
	}

	public virtual string ModifierTitle
	{
		get { return Localization.Get(string.Format("Mod_{0}_Title", TerrainName)); }
	}

	public virtual string ModifierDescription
	{
		get { return Localization.Get(string.Format("Mod_{0}_Description", TerrainName)); }
	}

	/// <summary>
	/// Terrain modifiers stay on the unit for as long as it stands on the hex.
	/// </summary>
	public bool DestroyModifierAfterDisplay(ModifierBase mod)
	{
		return false;
	}

	public void ModifierDestroyed(ModifierBase destroyedMod)
	{
		_unitModifiers.Remove(destroyedMod);
	}

	/// <summary>
	/// Shows the terrain's part in a combat; terrain without a combat rule shows nothing.
	/// </summary>
	public virtual IEnumerator CoroutineDisplayEffect(CombatResults results)
	{
		yield break;
	}

	/// <summary>
	/// The terrain counts in a combat fought from or against its hex.
	/// </summary>
	public bool WillHaveCombatEffect(CombatResults combat)
	{
		return combat != null && _hex != null && (combat.AttackingHex == _hex || combat.DefendingHex == _hex);
	}

	#endregion
}
