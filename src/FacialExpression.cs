/// <summary>
/// The faces a hero can make.
/// </summary>
public class FacialExpression
{
    public enum FacialExpress { Normal }
}
