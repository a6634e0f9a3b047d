using System.Collections.Generic;

/// <summary>
/// A stroke template of the SymbolData asset.
/// </summary>
[System.Serializable]
public class Symbol
{
    // Z is also the answer when no template matches.
    public enum SymbolType { Z, LineH, LineV, Side }

    public string ShapeName;
    public List<Node> NodeList = new List<Node>();
    public bool IsLine;
    public bool IsUsed = true;
    // The score a stroke must beat to count as this symbol.
    public float Percentage;
    public SymbolType ShapeSymbol;
}
