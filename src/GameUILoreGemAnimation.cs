/**
* Animates the texture offsets for the special material used on the lore gems.
*/
using UnityEngine;

/// <summary>
/// Both texture offsets keep scrolling on the material's _Tex0 and _Tex1 slots. Each axis uses its
/// own rate.
/// </summary>
public class GameUILoreGemAnimation : MonoBehaviour {
	public float Speed;

	private Material _matToAnimate;
	private Vector2 _texOffset0;
	private Vector2 _texOffset1;
	private float _initialOffsetX0;
	private float _initialOffsetX1;
	private float _initialOffsetY0;
	private float _initialOffsetY1;

	// Use this for initialization
	void Start () {
		// sharedMaterial is the material asset itself, not a per-renderer copy, so the offsets
		// written here show on every renderer that uses it. That is why OnDestroy puts them back
		// to zero.
		_matToAnimate = renderer.sharedMaterial;
		_texOffset0 = _matToAnimate.GetTextureOffset("_Tex0");
		_texOffset1 = _matToAnimate.GetTextureOffset("_Tex1");

		// Each start offset is a random value in [0,1], so the scroll begins at a random phase.
		_initialOffsetX0 = Random.Range(0f, 1f);
		_initialOffsetX1 = Random.Range(0f, 1f);
		_initialOffsetY0 = Random.Range(0f, 1f);
		_initialOffsetY1 = Random.Range(0f, 1f);
	}
	
	void OnDestroy() {
		if (_matToAnimate != null) {
			_matToAnimate.SetTextureOffset("_Tex0", Vector2.zero);
			_matToAnimate.SetTextureOffset("_Tex1", Vector2.zero);
			_matToAnimate = null;
		}
	}

	// Update is called once per frame
	void Update () {
		// At Speed 1, _Tex0 wraps every 40 s on x and 120 s on y, and _Tex1 wraps every 20 s and
		// 13.3 s. Mathf.Repeat keeps each value in [0,1). For example, a start of 0.5 at time 30
		// gives 0.5+0.75=1.25, which becomes 0.25.
		_texOffset0.x = Mathf.Repeat(_initialOffsetX0 + Time.time / 40f * Speed, 1f);
		_texOffset0.y = Mathf.Repeat(_initialOffsetY0 + Time.time / 120f * Speed, 1f);
		_texOffset1.x = Mathf.Repeat(_initialOffsetX1 + Time.time / 20f * Speed, 1f);
		_texOffset1.y = Mathf.Repeat(_initialOffsetY1 + Time.time / 13.3f * Speed, 1f);

		_matToAnimate.SetTextureOffset("_Tex0", _texOffset0);
		_matToAnimate.SetTextureOffset("_Tex1", _texOffset1);
	}
}
