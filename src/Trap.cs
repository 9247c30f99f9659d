/*
 * Gives a trap agent its own weapon card at the level its sheet names, after the base agent setup.
 */
using UnityEngine;


public class Trap : Agent
{
    public WeaponCard currentWeapon;

    
    protected override void Init()
    {
        base.Init ();

        if (sheet.weapon != null)
        {
            var ws = Sheets.GetWeaponSheetByName(sheet.weapon.name);
            // Levels are 1-based, so level n reads index n-1. A level above the count is clamped
            // to the highest one and written back into the sheet.
            if ( sheet.weapon.level-1 >= ws.levels.Count)
            {
                Debug.LogWarning("level '" + sheet.weapon.level +
                                  "' does not exits for weapon '" + sheet.weapon.name +
                                  "'. Using max level.");
                sheet.weapon.level = ws.levels.Count;
            }

            currentWeapon = ws.levels[sheet.weapon.level-1].Clone();
        }
    }
}
