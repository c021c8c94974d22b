/*
 * Draws hit points as a row of pip sprites cloned from a template, filling the first curHP of them
 * and resizing the row whenever maxHP changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameUIHealthPips : MonoBehaviour
{

	private const string kSpriteFillPip = "HealthFull";
	private const string kSpriteEmptyPip = "HealthEmpty";

	public UIGrid gridLayout;
	public GameObject pipTemplate;

	private List<UISprite> _healthPips = new List<UISprite>();

	void Awake()
	{
		// Keeps the template itself out of sight; each clone is activated as it is made.
		pipTemplate.SetActive(false);
	}

	public void SetHealth(int curHP, int maxHP)
	{
		if (maxHP != _healthPips.Count)CreatePips(maxHP);

		for (int i = 0; i < _healthPips.Count; i++)
		{
			// Example: SetHealth(2, 4) fills pips 0 and 1 and empties pips 2 and 3.
			if (i < curHP)
                _healthPips[i].spriteName = kSpriteFillPip;
			else
                _healthPips[i].spriteName = kSpriteEmptyPip;
        }
	}

	private void CreatePips(int numPips)
	{
		// Example: with 3 pips, numPips 5 gives toAdd 2 and clones two pips; numPips 2 gives toAdd
		// -1 and destroys the last pip.
		int toAdd = numPips - _healthPips.Count;

		if (toAdd > 0) {
			for (int i = 0; i < toAdd; i++)
			{
				GameObject cloned = NGUITools.AddChild (gridLayout.gameObject, pipTemplate);
				cloned.SetActive (true);
				UISprite sprite = cloned.GetComponent<UISprite> ();
				_healthPips.Add (sprite);
			}
		} else {
			for (int i = 0; i > toAdd; i--)
			{
				GameObject.Destroy (_healthPips[_healthPips.Count - 1].gameObject);
				_healthPips.RemoveAt (_healthPips.Count - 1);
			}
		}

		gridLayout.Reposition ();
	}
}
