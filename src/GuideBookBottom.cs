/*
 * Builds the guide book's three grids of cells once, marks which cells are unlocked, and fills the
 * bottom page for the chosen entry. FillUnlockedLists gathers the killed enemies, creates the
 * cells if none exist, then refreshes the owned floors and powers and enables the matching cells.
 * Each tab method shows one grid, picks the first enabled cell if nothing is chosen there yet, and
 * redraws the page. The chosen names are static, so they outlive this object until
 * ReloadAllElementsInEachMatrix empties them together with the cells.
 */
using UnityEngine;
using System.Collections.Generic;

// the guide book's manager: a matrix of cells for the enemies, floors and powers (from the "Cell" template of each),
// which of them are unlocked (enemies killed, floors and powers owned), and the bottom page of the chosen one
public class GuideBookBottom : MonoBehaviour
{
	public static GuideBookBottom manager;

	/// <summary>
	/// There is one chosen class name per tab, so switching tabs returns to that tab's last entry;
	/// empty means nothing has been chosen yet.
	/// </summary>
	public static string currentClassNameEnemies = string.Empty;
	public static string currentClassNameFloors = string.Empty;
	public static string currentClassNamePowers = string.Empty;

	public GameObject matrixEnemies;
	public GameObject matrixFloors;
	public GameObject matrixPowers;
	public GameObject tabEnemies;
	public GameObject tabFloors;
	public GameObject tabPowers;
	public UISprite pageImage;
	public UILabel pageNameLabel;
	public UILabel pageDescLabel;
	public UILabel pageStatsLabel;
	public int columns = 4;

	// 1 enemies, 2 floors, 3 powers
	[HideInInspector]
	public int typeElementsInMatrix = 1;
	[HideInInspector]
	public Dictionary<string, EnemyGuideBook> unlockedEnemies = new Dictionary<string, EnemyGuideBook>();
	[HideInInspector]
	public List<string> unlockedFloors = new List<string>();
	[HideInInspector]
	public List<string> unlockedPowers = new List<string>();

	List<GameObject> cells = new List<GameObject>();

	void Awake()
	{
		manager = this;
		GuideBook.initialLoadGuideBook = false;
		// Each tab's handler is assigned with =, which replaces any onClick set earlier on that
		// tab.
		UIEventListener.Get(tabEnemies).onClick = delegate { ChangeTabEnemies(); };
		UIEventListener.Get(tabFloors).onClick = delegate { ChangeTabFloors(); };
		UIEventListener.Get(tabPowers).onClick = delegate { ChangeTabPowers(); };
	}

	public void FillUnlockedLists()
	{
		unlockedEnemies.Clear();
		foreach (KeyValuePair<string, EnemyGuideBook> kvp in Sheets.enemiesGuideBook)
		{
			// An enemy counts as unlocked once its class name has any entry in the death counts.
			if (HQ.center.achievementsTrackerModel.deathCountForEveryEnemy.ContainsKey(kvp.Key))
				unlockedEnemies.Add(kvp.Key, kvp.Value);
		}

		// Cells are made only on the first fill; ReloadAllElementsInEachMatrix empties cells so
		// that the next fill builds them again. The index restarts for each grid, so each grid
		// lays out from its own first slot.
		if (cells.Count == 0)
		{
			int i = 0;
			foreach (EnemyGuideBook enemy in Sheets.sortedGuidebookEnemies.Values)
				addCell(matrixEnemies, i++, enemy.className, enemy.image);
			i = 0;
			foreach (FloorGuideBook floor in Sheets.sortedGuidebookFloors.Values)
				addCell(matrixFloors, i++, floor.className, floor.image);
			i = 0;
			foreach (PowerGuideBook power in Sheets.sortedGuidebookPowers.Values)
				addCell(matrixPowers, i++, power.className, power.image);
		}

		RefillStatsListForFloorsAndPowers();
	}

	// after a purchase in the shop: the floors and powers owned now
	public void RefillStatsListForFloorsAndPowers()
	{
		unlockedFloors.Clear();
		foreach (KeyValuePair<int, ShopItemState> kvp in HQ.center.mapState.floorItemStates)
		{
			// Owned means a level above 0. The item's kind number is turned into its enum name so
			// that it matches the cells' class names.
			if (kvp.Value.currentLevel > 0)
				unlockedFloors.Add(((Floor.Kind)kvp.Value.definition.kind).ToString());
		}
		unlockedPowers.Clear();
		foreach (KeyValuePair<int, ShopItemState> kvp in HQ.center.mapState.powerItemStates)
		{
			if (kvp.Value.currentLevel > 0)
				unlockedPowers.Add(((PowerSheet.Kind)kvp.Value.definition.kind).ToString());
		}
		EnableUnlockedElementsInAllMatrix();
	}

	public void HeroChange()
	{
		RefillStatsListForFloorsAndPowers();
	}

	public void EnableUnlockedElementsInAllMatrix()
	{
		foreach (GameObject cell in cells)
		{
			string className = cell.GetComponent<GuideBookMatrixButton>().matrixClassName;
			Transform matrix = cell.transform.parent;
			// The list to check is chosen by the cell's parent grid; any cell not under the enemy
			// or floor grid is checked against the powers.
			bool unlocked = matrix == matrixEnemies.transform ? unlockedEnemies.ContainsKey(className)
				: matrix == matrixFloors.transform ? unlockedFloors.Contains(className)
				: unlockedPowers.Contains(className);
			cell.GetComponent<UIButton>().isEnabled = unlocked;
		}
	}

	public void ReloadAllElementsInEachMatrix()
	{
		foreach (GameObject cell in cells)
		{
			// Destroy takes effect at the end of the frame, while the list itself is emptied at
			// once.
			Destroy(cell);
		}
		cells.Clear();
		unlockedEnemies.Clear();
		unlockedFloors.Clear();
		unlockedPowers.Clear();
		typeElementsInMatrix = 1;
		currentClassNameEnemies = string.Empty;
		currentClassNameFloors = string.Empty;
		currentClassNamePowers = string.Empty;
		GuideBook.initialLoadGuideBook = false;
	}

	public void ChangeTabEnemies()
	{
		showMatrix(1);
		// If a tab has no enabled cell, the name stays empty, which leaves the page below blank.
		if (currentClassNameEnemies == string.Empty) currentClassNameEnemies = firstUnlocked(matrixEnemies);
		ChangeBottomPage();
	}

	public void ChangeTabFloors()
	{
		showMatrix(2);
		if (currentClassNameFloors == string.Empty) currentClassNameFloors = firstUnlocked(matrixFloors);
		ChangeBottomPage();
	}

	public void ChangeTabPowers()
	{
		showMatrix(3);
		if (currentClassNamePowers == string.Empty) currentClassNamePowers = firstUnlocked(matrixPowers);
		ChangeBottomPage();
	}

	public void ChangeBottomPage()
	{
		string image = string.Empty;
		string title = string.Empty;
		string desc = string.Empty;
		string stats = string.Empty;
		EnemyGuideBook enemy;
		FloorGuideBook floor;
		PowerGuideBook power;
		// Each branch needs both the open tab and a known name. With no match every field stays
		// empty, and the page is cleared.
		if (typeElementsInMatrix == 1 && Sheets.enemiesGuideBook.TryGetValue(currentClassNameEnemies, out enemy))
		{
			image = enemy.image; title = enemy.name; desc = enemy.description;
			stats = stat("Health", enemy.health) + stat("Damage", enemy.damage) + stat("Magic damage", enemy.magicDamage)
				+ stat("Armor", enemy.physicalArmor) + stat("Magic armor", enemy.magicArmor);
		}
		else if (typeElementsInMatrix == 2 && Sheets.floorsGuideBook.TryGetValue(currentClassNameFloors, out floor))
		{
			image = floor.image; title = floor.name; desc = floor.description;
			stats = stat("Health", floor.health) + stat("Damage", floor.damage) + stat("Magic damage", floor.magicDamage);
		}
		else if (typeElementsInMatrix == 3 && Sheets.powersGuideBook.TryGetValue(currentClassNamePowers, out power))
		{
			image = power.image; title = power.name; desc = power.description;
			stats = stat("Damage", power.damage) + stat("Magic damage", power.magicDamage);
		}
		pageImage.spriteName = image;
		pageNameLabel.text = title;
		pageDescLabel.text = desc;
		pageStatsLabel.text = stats;
	}

	static string stat(string label, int value)
	{
		// Stats of 0 or less are left out. For example, health 120 and damage 0 give only "Health:
		// 120" followed by a line break.
		return value > 0 ? label + ": " + value + "\n" : string.Empty;
	}

	void showMatrix(int type)
	{
		typeElementsInMatrix = type;
		matrixEnemies.SetActive(type == 1);
		matrixFloors.SetActive(type == 2);
		matrixPowers.SetActive(type == 3);
	}

	/// <summary>
	/// Returns the first enabled cell of that grid in creation order, so it depends on
	/// EnableUnlockedElementsInAllMatrix having run.
	/// </summary>
	string firstUnlocked(GameObject matrix)
	{
		foreach (GameObject cell in cells)
		{
			if (cell.transform.parent == matrix.transform && cell.GetComponent<UIButton>().isEnabled)
				return cell.GetComponent<GuideBookMatrixButton>().matrixClassName;
		}
		return string.Empty;
	}

	void addCell(GameObject matrix, int index, string className, string image)
	{
		Transform template = matrix.transform.Find("Cell");
		// The template is hidden so that it never shows as a cell, and its clone starts inactive
		// until it is set up.
		template.gameObject.SetActive(false);
		GameObject cell = Instantiate(template.gameObject) as GameObject;
		cell.transform.parent = matrix.transform;
		cell.transform.localScale = template.localScale;
		UIWidget widget = template.GetComponent<UIWidget>();
		// Cells fill rows from left to right. With 4 columns, index 5 sits one cell width to the
		// right of the template and one cell height below it.
		cell.transform.localPosition = template.localPosition + new Vector3(widget.width * (index % columns), -widget.height * (index / columns), 0f);
		cell.name = className;
		cell.SetActive(true);
		cell.GetComponent<UISprite>().spriteName = image;
		cell.GetComponent<GuideBookMatrixButton>().matrixClassName = className;
		UIEventListener.Get(cell).onClick = onCellClick;
		cells.Add(cell);
	}

	void onCellClick(GameObject cell)
	{
		AudioController.Play("button");
		cell.GetComponent<GuideBookMatrixButton>().GuideBookMatrixButtonClick();
	}
}
