/*
 * On Start, clones the board view's important-hex sprite prefab, parents it to this hex at local
 * origin with unit scale, and registers its shared material with HexBoard. When the hex is
 * destroyed, the sprite is destroyed too.
 */
using UnityEngine;

public abstract class MissionHexImportant : MissionHexBase
{
	private GameObject _highlightObj;
	
	private void Start()
	{
		if (HexBoard.IsPresent)
		{
			_highlightObj = Instantiate(HexBoard.BoardView.PrefabSpriteImportant) as GameObject;
		} // end if
		
		_highlightObj.transform.parent = this.transform;
		_highlightObj.transform.localPosition = Vector3.zero;
		_highlightObj.transform.localScale = Vector3.one;
		HexBoard.AddHexGridMaterial(_highlightObj.GetComponent<Renderer>().sharedMaterial);
		
	} // end Start
	
	private void OnDestroy()
	{
		Destroy(_highlightObj);
	} // end OnDestroy

} // end class
