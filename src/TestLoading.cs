using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

public class TestLoading : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void Load()
    {
        // Loads by name, so the scene must be in the build settings.
        SceneManager.LoadScene("jump_26");

    }
}
