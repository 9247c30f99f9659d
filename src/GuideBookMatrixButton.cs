/*
 * Handles a guide-book matrix cell click: if matrixClassName is unlocked in the collection that
 * matches the manager's current matrix type, it becomes that category's current class name and the
 * bottom page is refreshed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GuideBookMatrixButton : MonoBehaviour
{
	public string matrixClassName = string.Empty;

	public void GuideBookMatrixButtonClick()
	{
		// Type 1 pairs with unlockedEnemies, 2 with unlockedFloors and 3 with unlockedPowers; a
		// locked name or a mismatched type changes nothing.
		if(GuideBookBottom.manager.unlockedEnemies.ContainsKey(matrixClassName) && GuideBookBottom.manager.typeElementsInMatrix == 1)
		{
			GuideBookBottom.currentClassNameEnemies = matrixClassName;
			GuideBookBottom.manager.ChangeBottomPage();
		}
		else if(GuideBookBottom.manager.unlockedFloors.Contains(matrixClassName) && GuideBookBottom.manager.typeElementsInMatrix == 2)
		{
			GuideBookBottom.currentClassNameFloors = matrixClassName;
			GuideBookBottom.manager.ChangeBottomPage();
		}
		else if(GuideBookBottom.manager.unlockedPowers.Contains(matrixClassName) && GuideBookBottom.manager.typeElementsInMatrix == 3)
		{
			GuideBookBottom.currentClassNamePowers = matrixClassName;
			GuideBookBottom.manager.ChangeBottomPage();
		}
	}
}
