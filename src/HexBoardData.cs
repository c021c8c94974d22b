/*
 * Holds a board's identifier, grid size and layout values. Only Id, Width and Height go to and
 * from attributes on one XML element; SectionWidth and HexSize are not part of the XML, so callers
 * set HexSize after Deserialize.
 */
using UnityEngine;
using System.Xml.Linq;

public class HexBoardData : MonoBehaviour {
	public const string kElementId = "Id";
	public const string kElementWidth = "Width";
	public const string kElementHeight = "Height";

	public string BoardId;
	public int Width;
	public int Height;

	public int SectionWidth;

	public float HexSize;

	public HexBoardData(){
	}

    public void Serialize(XElement hexBoardRoot)
    {
        if (hexBoardRoot == null)
        {
            return;
        }

        hexBoardRoot.SetAttributeValue(kElementId, BoardId);
        hexBoardRoot.SetAttributeValue(kElementWidth, Width);
        hexBoardRoot.SetAttributeValue(kElementHeight, Height);
    }

    public void Deserialize(XElement hexBoardRoot)
    {
		// A missing attribute makes Attribute return null, so the Value access throws; a
		// non-numeric width or height throws from int.Parse.
		BoardId = hexBoardRoot.Attribute(kElementId).Value;
		Width = int.Parse(hexBoardRoot.Attribute(kElementWidth).Value);
		Height = int.Parse(hexBoardRoot.Attribute(kElementHeight).Value);
    }
}
