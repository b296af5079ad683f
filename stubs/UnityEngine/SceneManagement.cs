// Stand-in for the UnityEngine.SceneManagement namespace (Unity is not on this machine): the game imports it in a
// few files but calls none of its members (it has one scene and never loads another), so the class is empty.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
    }
}
