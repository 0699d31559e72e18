/*
 * Groups one team's basement, barracks and turrets in a single holder.
 */
using UnityEngine;

public class TeamBuildings {
    public Basement Basement;
    public Barrack[] Barracks;
    [HideInInspector]
    public Turret[] Turrets;
}
