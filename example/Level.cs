// The level scenes: each "levelNN-M" builds a small room in code in place of the missing level.
using UnityEngine;

public static partial class Host
{
    static void BuildLevel(string name)
    {
        // The room (floor, walls, player, flag, GameManager, GameUI, camera) is built here; then
        // Furnish (example/Organs.cs) adds the organs and pickups that this level's room holds.
        Furnish(name);
    }
}
