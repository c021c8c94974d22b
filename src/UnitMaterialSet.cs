/*
 * Builds one unit type's material arrays for one player from the shared shaders held by
 * UnitManager.UnitMats, all sharing a texture loaded from "Textures/Units/3D/{color}/{type}". The
 * constructor therefore needs a live UnitManager and a GameController that can find the player. A
 * type needing transparency gets two materials per kind, the second using a cutout shader.
 * GetMaterialsForType hands the arrays out by kind, and UnloadMaterials detaches and unloads the
 * texture.
 */
using UnityEngine;

public class UnitMaterialSet
{
    private UnitData.UnitType   _unitID;
    private int                 _playerID;

    private Texture2D           _unitTexture;

    public Material[]           NormalMaterials;
    public Material[]           DissolveMaterials;
    public Material[]           Selection3DMaterials;
    public Material[]           TransparentMaterials;
    public Material[]           OutlineMaterials;

    public UnitMaterialSet(UnitData.UnitType type, int playerID, PlayerData.PlayerColor color)
    {
        _unitID = type;
	    _playerID = playerID;

	    // For color Red and type Daqan_Roc the path is "Textures/Units/3D/Red/Daqan_Roc"; color is
	    // the enum name of the player's color.
	    string materialPath = "Textures/Units/3D/" + string.Format("{0}/{1}", color, type);
        _unitTexture = Resources.Load<Texture2D>(materialPath);

        if (NeedsTransparentMaterials(type) == false)
        {
            NormalMaterials = new Material[1] { new Material(UnitManager.UnitMats.ShaderNormal)};
            DissolveMaterials = new Material[1] { new Material(UnitManager.UnitMats.ShaderDissolve) };
            Selection3DMaterials = new Material[1] { new Material(UnitManager.UnitMats.ShaderSelection3D)};
            TransparentMaterials = new Material[1] { new Material(UnitManager.UnitMats.ShaderTransparent)};
            OutlineMaterials = new Material[1] { new Material(UnitManager.UnitMats.ShaderOutline)};

        }
        else
        {
            NormalMaterials = new Material[2]{ new Material(UnitManager.UnitMats.ShaderNormal), new Material(UnitManager.UnitMats.ShaderNormalCutout) };
            DissolveMaterials = new Material[2] { new Material(UnitManager.UnitMats.ShaderDissolve), new Material(UnitManager.UnitMats.ShaderDissolveCutout) };
            Selection3DMaterials = new Material[2] { new Material(UnitManager.UnitMats.ShaderSelection3D), new Material(UnitManager.UnitMats.ShaderSelectionCutout3D) };
            TransparentMaterials = new Material[2] { new Material(UnitManager.UnitMats.ShaderTransparent), new Material(UnitManager.UnitMats.ShaderTransparentCutout) };
            // Outline shares the Normal array here, so the outline color and width set below are
            // applied to these same normal materials.
            OutlineMaterials = NormalMaterials;
        }
        
        foreach (Material mat in NormalMaterials)
        {
            mat.mainTexture = _unitTexture;
        }

        foreach (Material mat in DissolveMaterials)
        {
            mat.mainTexture = _unitTexture;
            // Dissolve materials also get the shared noise texture from UnitMaterials.
            mat.SetTexture("_NoiseTex", UnitManager.UnitMats.TexDissolve);
        }

        foreach (Material mat in Selection3DMaterials)
        {
            mat.mainTexture = _unitTexture;
        }

        foreach (Material mat in TransparentMaterials)
        {
            mat.mainTexture = _unitTexture;
        }

        foreach (Material mat in OutlineMaterials)
        {
            mat.mainTexture = _unitTexture;
            // The outline color is the owner's tint, looked up from GameController by the player
            // ID passed in.
            mat.SetColor("_OutlineColor", GameController.Instance.GetPlayerForID(playerID).Data.TintColor);
            mat.SetFloat("_Outline", 0.003f);
        }
    }

    public int PlayerID { get { return _playerID;} }
    public UnitData.UnitType UnitTypeID { get { return _unitID; } }

    public Material[] GetMaterialsForType(UnitMaterials.MaterialType matType)
    {
        switch(matType)
        {
            case UnitMaterials.MaterialType.Normal:
            {
                return NormalMaterials;
            }

            case UnitMaterials.MaterialType.Dissolve:
            {
                return DissolveMaterials;
            }

            case UnitMaterials.MaterialType.Selection:
            {
                return Selection3DMaterials;
            }

            case UnitMaterials.MaterialType.Transparent:
            {
                return TransparentMaterials;
            }

		    case UnitMaterials.MaterialType.Outline:
		    {
			    return OutlineMaterials;
		    }
        }

        // Any material kind without a case returns null.
        return null;
    }

    public void UnloadMaterials()
    {
        CleanupMaterials(NormalMaterials);
        CleanupMaterials(DissolveMaterials);
        CleanupMaterials(Selection3DMaterials);
        CleanupMaterials(TransparentMaterials);

        // Unloads the shared unit texture after each material has dropped its reference to it.
        Resources.UnloadAsset(_unitTexture);
        _unitTexture = null;
    }

    private static void CleanupMaterials(Material[] matsToClear)
    {
        if (matsToClear != null)
        {
            for (int i = 0; i < matsToClear.Length; ++i)
            {
                if (matsToClear[i] != null)
                {
                    // Detaches the texture first so no material keeps referencing it once it is
                    // unloaded.
                    matsToClear[i].mainTexture = null;
                    matsToClear[i] = null;
                }
            }

            matsToClear = null;
        }
    }

    private bool NeedsTransparentMaterials(UnitData.UnitType type)
    {
        // Only Daqan_Roc needs the two-material cutout set; every other type gets single-material
        // arrays.
        switch(type)
        {
            case UnitData.UnitType.Daqan_Roc:
            {
                return true;
            }
        }

        return false;
    }
}
