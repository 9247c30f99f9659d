// an enemy kind of the island's waves, with how many come
public class EnemyItem
{
	public string name;
	public int count;
	public SpawnDef spawnDef;
}
