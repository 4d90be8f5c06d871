using UnityEngine;

public class ControladorMenuPausa : MonoBehaviour
{
    public ControlPausa _controlPausa;

    // The resume button: hides the pause menu and counts 3, 2, 1 before both sources go on.
    public void OnClickReanudar()
    {
        gameObject.SetActive(false);
        _controlPausa.Reanudar();
    }
}
