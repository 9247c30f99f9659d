/// <summary>
/// A memberless attribute whose only use is to tag things.
/// </summary>
public class EnumFlagsAttribute : System.Attribute
{
}
