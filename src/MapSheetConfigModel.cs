/*
 * Exposes the definition tables of the first loaded MapSheet. Every property reads through
 * _configs[0] on each access.
 */
using System.Collections.Generic;
using TabTale;

/// <summary>
/// The config model that carries the one MapSheet: islands, towers, barons, dragons, structures and heroes.
/// </summary>
public class MapSheetConfigModel : ConfigModel<MapSheet>
{
	MapSheet sheet
	{
		get { return _configs[0]; }
	}

	public Dictionary<string, TowerDefinition> mapDefinitions
	{
		get { return sheet.mapDefinitions; }
	}

	public Dictionary<string, IslandDefinition> islandDefinitions
	{
		get { return sheet.islandDefinitions; }
	}

	public Dictionary<string, BaronDef> baronDefs
	{
		get { return sheet.baronDefs; }
	}

	public Dictionary<string, DragonDef> dragonDefs
	{
		get { return sheet.dragonDefs; }
	}

	public Dictionary<string, StructureDef> structureDefs
	{
		get { return sheet.structureDefs; }
	}

	public Dictionary<string, HeroDef> heroDefs
	{
		get { return sheet.heroDefs; }
	}

	public static MapSheetConfigModel LoadFromDB()
	{
		// This only constructs the model. Nothing is read in this method.
		return new MapSheetConfigModel();
	}

	public DragonDef getDragon(string islandName)
	{
		// The dragon lookup for an island is left to the sheet.
		return sheet.getDragon(islandName);
	}
}
