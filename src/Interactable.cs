using UnityEngine;

/// <summary>
/// Makes a battlefield object (a unit, a hex) tappable: NGUI's camera sends OnClick to the object
/// under a tap, and this hands the object to the InteractionManager, which tells the phases what
/// was selected. Outside the battle there is no InteractionManager and the tap goes nowhere.
/// </summary>
public class Interactable : MonoBehaviour
{
	public void OnClick()
	{
		if (InteractionManager.Instance != null)
		{
			InteractionManager.Instance.Select(gameObject);
		}
	}
}
