// Stand-in for Unity's assertions (not Unity): the game's scripts only import the namespace, so it holds the
// class and no checks.
namespace UnityEngine.Assertions
{
    public static class Assert { }
}
