/*
 * Returns to the menu scene when the end menu's button is clicked.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ControladorMenuFinal : MonoBehaviour
{
    public void OnClickMenu()
    {
        SceneManager.LoadScene("menu");
    }
}
