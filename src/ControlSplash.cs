/*
 * Merges the freshly loaded song list with the songs stored in the save file, then hands off to
 * the menu scene. Update polls each frame until StaticDatosCancion reports ListaCargada. It then
 * builds m_listaTotal, writes it back with the version tag and drops the two source lists.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ControlSplash : MonoBehaviour {

    StaticDatosCancion datos;
    bool actualizarFichero;
	// Use this for initialization
	void Start () {
        SaveGameHelper.Instance.Init();

        datos = GameObject.Find("datos").GetComponent<StaticDatosCancion>();
        actualizarFichero = false;
        
    }
	
	// Update is called once per frame
	void Update () {

        if (datos.ListaCargada)
        {
            if (SaveGameHelper.Instance.SaveExists())
            {
                // When a save's version is missing or isn't 2.1, its Incluida flags are replaced
                // from the loaded list below.
                if (SaveGameHelper.Instance.GetString("version") == string.Empty || SaveGameHelper.Instance.GetString("version") != "2.1")
                {
                    actualizarFichero = true;
                }
            }

            if (SaveGameHelper.Instance.SaveExists())
            {
                SaveGameHelper.Instance.GetList("Canciones", "Cancion", ref datos.m_listaCancionesFichero);
            }

            foreach (InfoCancion c in datos.m_listaCanciones)
            {
               // Songs are matched by Nombre. A saved entry keeps its stored data but takes the
               // new Ruta if its file no longer exists. Saved songs absent from m_listaCanciones
               // are not carried into m_listaTotal.
               InfoCancion guardada= datos.m_listaCancionesFichero.Find((InfoCancion x) => x.Nombre == c.Nombre);

               if (guardada != null)
               {
                    if (!File.Exists(guardada.Ruta))
                    { 
                        guardada.Ruta = c.Ruta;
                    }
                   if (actualizarFichero)
                    {
                        guardada.Incluida = c.Incluida;
                    }
                   datos.m_listaTotal.Add(guardada);
               } else
                {
                    datos.m_listaTotal.Add(c);
                }
            }

            SaveGameHelper.Instance.SetList("Canciones", "Cancion", datos.m_listaTotal);
            SaveGameHelper.Instance.SetString("version", "2.1");

          
           
            datos.m_listaCanciones = null;
            datos.m_listaCancionesFichero = null;
            SceneManager.LoadSceneAsync("menu");
            // The load takes more frames, and the merge must not run again meanwhile.
            enabled = false;

        }
    }
}
