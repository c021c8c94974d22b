/*
 * Holds the board's grid and sectional line colours and stores them as XML attributes. Colours are
 * written as text and read back through ParseColor; a colour that fails to parse leaves the
 * current field unchanged.
 */
using UnityEngine;
using System.Globalization;
using System.Xml.Linq;
using System.Text.RegularExpressions;

public class HexBoardView : MonoBehaviour {

	public const string kElementBattlefieldGridColor = "BFGridColor";
	public const string kElementBattlefieldSectionalColor = "BFSectionalColor";
	
	public Color BattlefieldHexLineColor;
	public Color BattlefieldSectionalColor;

	public Transform Center;

	public GameObject PrefabSpriteImportant;

	public HexBoardView(){
	}

    public void Serialize(XElement hexBoardRoot)
    {
        if (hexBoardRoot == null)
        {
            return;
        }

        // SetAttributeValue stores the Color's ToString text, e.g. "RGBA(1.000, 0.500, 0.000,
        // 1.000)", which ParseColor reads back.
        hexBoardRoot.SetAttributeValue(kElementBattlefieldGridColor, BattlefieldHexLineColor);
        hexBoardRoot.SetAttributeValue(kElementBattlefieldSectionalColor, BattlefieldSectionalColor);
    }

	public void Deserialize(XElement boardXml){
        Color tempColor;
        // A missing attribute throws here, while malformed text only logs and keeps the old
        // colour.
        if(ParseColor(boardXml.Attribute(kElementBattlefieldGridColor).Value, out tempColor))
        {
            BattlefieldHexLineColor = tempColor;
        }

        if (ParseColor(boardXml.Attribute(kElementBattlefieldSectionalColor).Value, out tempColor))
        {
            BattlefieldSectionalColor = tempColor;
        }
	}

	/// <summary>
	/// Collects numbers written with a decimal point and needs exactly four, read as r, g, b, a in
	/// invariant culture: "RGBA(1.000, 0.500, 0.000, 1.000)" yields (1, 0.5, 0, 1). Integers
	/// without a point do not match, so "RGBA(1, 0, 0, 1)" returns all zeros and false; a minus
	/// sign is dropped.
	/// </summary>
	public static bool ParseColor(string colorText, out Color result){
		MatchCollection regexColor = Regex.Matches(colorText, "(\\d+[.]\\d+)+");

		if(regexColor.Count != 4){
			DebugBehaviour.Log("Error parsing color");
			result.r = 0.0f;
			result.g = 0.0f;
			result.b = 0.0f;
			result.a = 0.0f;
			return false;
		}

		result.r = float.Parse(regexColor[0].Value, CultureInfo.InvariantCulture);
		result.g = float.Parse(regexColor[1].Value, CultureInfo.InvariantCulture);
		result.b = float.Parse(regexColor[2].Value, CultureInfo.InvariantCulture);
		result.a = float.Parse(regexColor[3].Value, CultureInfo.InvariantCulture);

		return true;
	}
}
