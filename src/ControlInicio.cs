/*
 * Runs the three-second countdown before a song starts. It drives the 3-2-1 display through
 * ControladorUI and then starts playback on controladorCancion. Empezar arms it, and Update
 * advances it each frame until Iniciado turns true.
 */
using UnityEngine;

public class ControlInicio: MonoBehaviour
{

    private float retardo;
    private float tiempo;
    private bool activo;
    public controladorCancion _control;
    public ControladorUI _controlUI;
    private bool iniciado;

    public bool Iniciado => iniciado;

    public void Empezar(float retardo)
    {
        tiempo = 3f;
        activo = true;
        this.retardo = retardo;
        _controlUI.Mostrar3();
    }

    void Update()
    {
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
            // Analysis starts ahead of the player. With retardo 0.5, it begins when 0.5 s is left,
            // and the player starts at 0.
            if (tiempo <= retardo)
            {
                _control.ReproducirAnalisis();

            }
            if (tiempo <= 0)
            {
                _control.ReproducirReproductor();
                activo = false;
                iniciado = true;
            }
        }
    }
}
