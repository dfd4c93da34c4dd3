// The organs and pickups of each level's room, each made by one builder as its prefab would be.
using UnityEngine;

public static partial class Host
{
    static void Furnish(string level)
    {
    }
}
