// Stand-in for Mono.Data.Sqlite: only a using names the namespace; empty.
namespace Mono.Data.Sqlite
{
	internal class SqliteConnection
	{
	}
}
