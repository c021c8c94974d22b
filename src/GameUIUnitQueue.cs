using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A row of unit icons, for example the units that can still attack; tapping one raises
/// UnitSelected with its unit.
/// </summary>
public class GameUIUnitQueue : MonoBehaviour
{
	public UIGrid LayoutQueue;
	public GameObject PrefabQueueIcon;

	public event Action<UnitController> UnitSelected = delegate { };

	private List<GameUIUnitQueueIcon> _icons = new List<GameUIUnitQueueIcon>();

	/// <summary>
	/// Icons are reused; those beyond the units given are turned off. Null empties the row.
	/// </summary>
	public void LoadUnits(List<UnitController> units)
	{
		int numUnits = units != null ? units.Count : 0;
		while (_icons.Count < numUnits)
		{
			GameUIUnitQueueIcon icon = NGUITools.AddChild(LayoutQueue.gameObject, PrefabQueueIcon).GetComponent<GameUIUnitQueueIcon>();
			icon.Tapped += OnIconTapped;
			_icons.Add(icon);
		}

		for (int i = 0; i < _icons.Count; i++)
		{
			if (i < numUnits)
			{
				_icons[i].LoadUnit(units[i]);
			}
			else
			{
				_icons[i].gameObject.SetActive(false);
			}
		}

		LayoutQueue.Reposition();
	}

	private void OnIconTapped(GameUIUnitQueueIcon icon)
	{
		AudioController.Play(SoundHookID.UI_Button);
		UnitSelected(icon.Model);
	}
}
