// Stand-in for fastJSON: the JSON class that only a using alias names; empty.
namespace fastJSON
{
	public static class JSON
	{
	}
}
