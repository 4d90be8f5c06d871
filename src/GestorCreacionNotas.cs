using UnityEngine;

/// <summary>
/// Creates the notes and slides that controladorCancion asks for, distancia beyond each lane's
/// detector, and holds new ones back while two just created are still counted.
/// </summary>
public class GestorCreacionNotas : MonoBehaviour
{
    public enum TipoNota { Bajo, Medio, Alto }

    public GameObject _prefabNota;
    public GameObject _prefabSlide;
    public Transform[] _detectores; // the lanes' detectors, in TipoNota order

    private int contadorSimultanea;

    public void CrearNota(TipoNota tipo, float tiempoPasado)
    {
        Crear(_prefabNota, tipo.ToString(), tipo, 0);
    }

    /// <summary>
    /// A slide spans the gap since its lane's previous beat, so that a steady run joins up.
    /// </summary>
    public void CrearSlide(TipoNota tipo, float tiempoPasado)
    {
        Crear(_prefabSlide, "Slide " + tipo, tipo, tiempoPasado * WrapperStatico._controlCancion.velocidadNotas);
    }

    private void Crear(GameObject prefab, string etiqueta, TipoNota tipo, float largo)
    {
        if (contadorSimultanea >= 2)
        {
            return;
        }
        contadorSimultanea++;
        GameObject nota = Instantiate(prefab);
        nota.tag = etiqueta;
        // The front starts distancia beyond the detector; a slide reaches back to its own beat.
        nota.transform.position = _detectores[(int)tipo].position + new Vector3(0, 0, WrapperStatico._controlCancion.distancia - largo);
        if (largo > 0)
        {
            BoxCollider caja = nota.GetComponent<BoxCollider>();
            caja.center = new Vector3(0, 0, largo / 2);
            caja.size = new Vector3(caja.size.x, caja.size.y, largo);
        }
    }

    public void RestarContadorSimultanea()
    {
        contadorSimultanea--;
    }
}
