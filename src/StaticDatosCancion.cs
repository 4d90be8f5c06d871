using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// The song data of the "datos" object, kept across scenes.
/// </summary>
public class StaticDatosCancion : MonoBehaviour
{
    public List<InfoCancion> m_listaCanciones = new List<InfoCancion>();
    public List<InfoCancion> m_listaCancionesFichero = new List<InfoCancion>();
    public List<InfoCancion> m_listaTotal = new List<InfoCancion>();
    public bool m_permitirSlides = true;
    public float m_velocidadNotas = 25;
    public AudioClip m_cancionCargada;

    public bool ListaCargada { get; private set; }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        // The bundled list is canciones.xml in StreamingAssets, each Ruta relative to that folder.
        using (FileStream fichero = File.OpenRead(Path.Combine(Application.streamingAssetsPath, "canciones.xml")))
        {
            m_listaCanciones = (List<InfoCancion>)new XmlSerializer(typeof(List<InfoCancion>), new XmlRootAttribute("Canciones")).Deserialize(fichero);
        }
        foreach (InfoCancion c in m_listaCanciones)
        {
            c.Ruta = Path.Combine(Application.streamingAssetsPath, c.Ruta);
        }
        ListaCargada = true;
    }
}
