// Stand-in for the Unity engine: the UnityEngine.SceneManagement namespace, which the scripts only name in a using directive.
namespace UnityEngine.SceneManagement {
	internal static class SceneManagementNamespace {
	}
}
