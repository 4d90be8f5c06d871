using System;
using NAudio.Wave;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The menu scene's list: one item for each included song; choosing one loads it for the game scene.
/// </summary>
public class ControladorSubmenu : MonoBehaviour
{
    public ControlElementoLista _prefabElemento;
    private StaticDatosCancion datos;

    void Start()
    {
        datos = GameObject.Find("datos").GetComponent<StaticDatosCancion>();
        foreach (InfoCancion c in datos.m_listaTotal)
        {
            if (c.Incluida)
            {
                InfoCancion cancion = c;
                ControlElementoLista elemento = Instantiate(_prefabElemento);
                elemento._controlador = this;
                elemento.SetItem(ref cancion);
                elemento.Mostrar();
            }
        }
    }

    /// <summary>
    /// Reads the song's audio file into a clip named after it, saves the list so that favourites
    /// last, and loads the game scene.
    /// </summary>
    public void ElegirCancion(InfoCancion cancion)
    {
        using (WaveFileReader lector = new WaveFileReader(cancion.Ruta))
        {
            int canales = lector.WaveFormat.Channels;
            float[] muestras = new float[lector.SampleCount * canales];
            ISampleProvider proveedor = lector.ToSampleProvider();
            int leidas = 0, n;
            while (leidas < muestras.Length && (n = proveedor.Read(muestras.AsSpan(leidas))) > 0)
            {
                leidas += n;
            }
            AudioClip clip = AudioClip.Create(cancion.Nombre, (int)lector.SampleCount, canales, lector.WaveFormat.SampleRate, false);
            clip.SetData(muestras, 0);
            datos.m_cancionCargada = clip;
        }
        SaveGameHelper.Instance.SetList("Canciones", "Cancion", datos.m_listaTotal);
        SceneManager.LoadScene("juego");
    }
}
