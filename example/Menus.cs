// The menu scenes, built in code as their scene files would hold them.
using UnityEngine;

public static partial class Host
{
    static void RegisterMenus()
    {
    }

    static void RegisterAssets()
    {
    }
}
