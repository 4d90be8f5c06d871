/*
 * Handles pausing and resuming a song. Pausar halts analysis and player at once, while Reanudar
 * runs a three-second 3-2-1 countdown before resuming both. Pausado therefore stays true until
 * that countdown ends. Escape opens the pause menu, and so does the application being paused by
 * the system.
 */
using UnityEngine;

public class ControlPausa: MonoBehaviour
{
    private float tiempo;
    private bool activo;
    public controladorCancion _control;
    public ControladorMenuPausa _controlMenuPausa;
    public ControladorUI _controlUI;
    public ControladorMenuFinal _controlMenuFinal;
    private bool pausado;

    public bool Pausado => pausado;

    public void Reanudar()
    {
        tiempo = 3f;
        activo = true;
        _controlUI.Mostrar3();
    }
    public void Pausar()
    {
        _control.PausarAnalisis();
        _control.PausarReproductor();
        pausado = true;
    }


    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // Once the end-of-song menu is showing, Escape acts like that menu's button instead of
            // opening the pause menu.
            if (_control.MostradoMenuFinal)
            {
                _controlMenuFinal.OnClickMenu();
            }
            else
            {
                _controlUI.MostrarMenuPausa();
            }
        }


        if (activo)
        {
            if (tiempo > 0)
            {
                tiempo -= Time.deltaTime;
            }
            if (tiempo <= 2)
            {
                _controlUI.Mostrar2();
            }
            if (tiempo <= 1)
            {
                _controlUI.Mostrar1();

            }
            if (tiempo <= 0)
            {
                _control.ReanudarAnalisis();
                _control.ReanudarReproductor();
                pausado = false;
                activo = false;
            }
        }
    }

    public void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            _controlUI.MostrarMenuPausa();
        }
    }
}
