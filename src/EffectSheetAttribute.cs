/// <summary>
/// An attribute with no members, usable only as a marker.
/// </summary>
public class EffectSheetAttribute : System.Attribute
{
}
