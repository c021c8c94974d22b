/*
 * Passes a caller-chosen colour to the VertexColorer; the two stored colours are not applied here.
 */
using UnityEngine;

public class HexSectionalLine : MonoBehaviour 
{
    public VertexColorer Colorer;

    public Color NormColor;
    public Color CommandColor;
    
    public void SetColor(Color newColor)
    {
        Colorer.Color = newColor;
    }
}
