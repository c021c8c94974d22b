/*
 * Computes the six corner points of a hexagon around this object's local position, on the X-Z
 * plane with Y unchanged, and shows or hides a filled sprite as a highlight. N and S sit a full
 * HexSize along Z; the other four corners sit half that along Z and HexSize times
 * HexHelper.kRoot3Div2 along X.
 */
using UnityEngine;

public class HexView : MonoBehaviour
{
	public SpriteRenderer SpriteFilled;
	/// <summary>
	/// Center-to-corner distance that scales every corner offset.
	/// </summary>
	public float HexSize;

	public Vector3 Center {
		get {
			return transform.localPosition;
		}
	}

	public Vector3 SW {
		get {
			// With HexSize 2 at the origin, SW is (-2·kRoot3Div2, 0, -1).
			return new Vector3 (transform.localPosition.x - HexSize * HexHelper.kRoot3Div2, transform.localPosition.y, transform.localPosition.z - HexSize * 0.5f); 
		}
	}

	public Vector3 SE {
		get {
			return new Vector3 (transform.localPosition.x + HexSize * HexHelper.kRoot3Div2, transform.localPosition.y, transform.localPosition.z - HexSize * 0.5f); 
		}
	}

	public Vector3 S {
		get {
			return new Vector3 (transform.localPosition.x, transform.localPosition.y, transform.localPosition.z - HexSize); 
		}
	}

	public Vector3 NW {
		get {
			return new Vector3 (transform.localPosition.x - HexSize * HexHelper.kRoot3Div2, transform.localPosition.y, transform.localPosition.z + HexSize * 0.5f); 
		}
	}

	public Vector3 NE {
		get {
			return new Vector3 (transform.localPosition.x + HexSize * HexHelper.kRoot3Div2, transform.localPosition.y, transform.localPosition.z + HexSize * 0.5f); 
		}
	}

	public Vector3 N {
		get {
			return new Vector3 (transform.localPosition.x, transform.localPosition.y, transform.localPosition.z + HexSize); 
		}
	}

	public void ShowHighlighted(HexBoard.HexHighlightColor highlight)
	{
		SpriteFilled.sprite = highlight.sprite;
		SpriteFilled.renderer.enabled = true;
		SpriteFilled.color = highlight.color;
	}

	/// <summary>
	/// Only disables rendering; sprite and color stay until the next ShowHighlighted overwrites
	/// them.
	/// </summary>
	public void HideHighlight()
	{
		SpriteFilled.renderer.enabled = false;
	}
}
