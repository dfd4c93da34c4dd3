// The level scenes: each "levelNN-M" builds a small room in code in place of the missing level.
using UnityEngine;

public static partial class Host
{
    static void BuildLevel(string name)
    {
    }
}
