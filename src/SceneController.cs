/*
 * Exposes public methods that load a scene through SceneManager, either by name or by build index.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneController : MonoBehaviour
{
    public void LoadScenebyName(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }
    public void LoadScenebyIndex(int sceneIndex)
    {
        SceneManager.LoadScene(sceneIndex);
    }
}
