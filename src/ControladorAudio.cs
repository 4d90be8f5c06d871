using UnityEngine;

public class ControladorAudio: MonoBehaviour
{
    // Awake is called when the script instance is being loaded.
    void Awake()
    {
        // Keeps this object alive across scene loads, including the splash-to-menu switch.
        DontDestroyOnLoad(gameObject);
    }
}
