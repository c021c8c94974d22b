using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The odds of each combat die face for one unit, as whole percentages. A face raised by a
/// modifier shows green, a lowered one red; the heroic row shows only for units that can roll it.
/// </summary>
public class GameUIUnitCombatPercentages : MonoBehaviour
{
	public UILabel LblHit;
	public UILabel LblMorale;
	public UILabel LblLore;
	public UILabel LblMiss;
	public UILabel LblHeroic;

	public void LoadModel(UnitController unit)
	{
		Dictionary<DieResult, float> buffs;
		Dictionary<DieResult, float> percentages = unit.GetCombatDieSymbolPercentages(out buffs);

		LoadFace(LblHit, DieResult.Hit, percentages, buffs);
		LoadFace(LblMorale, DieResult.Morale, percentages, buffs);
		LoadFace(LblLore, DieResult.Lore, percentages, buffs);
		LoadFace(LblMiss, DieResult.Miss, percentages, buffs);

		LblHeroic.gameObject.SetActive(percentages.ContainsKey(DieResult.Heroic));
		LoadFace(LblHeroic, DieResult.Heroic, percentages, buffs);
	}

	/// <summary>
	/// A face missing from the odds shows 0%. For example 1/3 shows "33%".
	/// </summary>
	private static void LoadFace(UILabel label, DieResult face, Dictionary<DieResult, float> percentages, Dictionary<DieResult, float> buffs)
	{
		float percentage;
		percentages.TryGetValue(face, out percentage);
		label.text = Mathf.RoundToInt(percentage * 100f) + "%";

		float buff;
		buffs.TryGetValue(face, out buff);
		if (buff > 0f)
		{
			label.color = Color.green;
		}
		else if (buff < 0f)
		{
			label.color = Color.red;
		}
		else
		{
			label.color = Color.white;
		}
	}
}
