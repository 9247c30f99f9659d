/// <summary>
/// A marker attribute with no members; being present on a target is all it carries.
/// </summary>
public class WeaponEditorSelectorAttribute : System.Attribute
{
}
