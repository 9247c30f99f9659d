// Stand-in for LitJson: a registered writer for one type.
namespace LitJson
{
	public delegate void ExporterFunc<T>(T obj, JsonWriter writer);
}
