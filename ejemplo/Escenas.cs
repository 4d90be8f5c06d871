/*
 * Registrar hands the engine one builder per scene name, and each builder creates its objects
 * through Nuevo and links components by setting their fields directly. Objects meant for copying
 * go through Engine.Prefab and leave the scene, so only their Instantiate copies are shown and
 * updated. The game builder ties the song controller to its start, pause, interface and note
 * controllers. It then lays out three lanes, each an indicator with a trigger box.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The engine's part of the three scenes: the objects, and the fields that a Unity scene would hold.
/// </summary>
public static class Escenas
{
    public static void Registrar()
    {
        Engine.RegisterScene("splash", Splash);
        Engine.RegisterScene("menu", Menu);
        Engine.RegisterScene("juego", Juego);
    }

    /// <summary>
    /// An inactive object gets no Awake, Start or Update from the engine until it is activated. A
    /// null parent leaves the object at the root.
    /// </summary>
    static GameObject Nuevo(string nombre, GameObject padre = null, bool activo = true)
    {
        var objeto = new GameObject(nombre);
        objeto.transform.SetParent(padre?.transform);
        objeto.SetActive(activo);
        return objeto;
    }

    static Text Texto(string nombre, GameObject padre = null) => Nuevo(nombre, padre).AddComponent<Text>();

    static void Splash()
    {
        // The datos object keeps itself across scene loads through StaticDatosCancion's
        // DontDestroyOnLoad, so the menu scene still finds it by name.
        Nuevo("datos").AddComponent<StaticDatosCancion>();
        Nuevo("audio").AddComponent<ControladorAudio>();
        Nuevo("splash").AddComponent<ControlSplash>();
    }

    static void Menu()
    {
        GameObject raiz = Nuevo("elemento");
        var elemento = raiz.AddComponent<ControlElementoLista>();
        elemento._nombre = Texto("nombre", raiz);
        elemento._btnFav = Nuevo("favorito", raiz).AddComponent<Image>();
        elemento.estrellas = new GameObject[5];
        for (int i = 0; i < 5; i++) elemento.estrellas[i] = Nuevo("estrella " + (i + 1), raiz, false);
        Nuevo("submenu").AddComponent<ControladorSubmenu>()._prefabElemento = elemento;
        // Prefab also takes the children out, so the item and its stars appear only as the
        // submenu's copies. Instantiate repoints each copy's fields to its own children.
        Engine.Prefab(raiz);
    }

    static void Juego()
    {
        GameObject objeto = Nuevo("cancion");
        var cancion = objeto.AddComponent<controladorCancion>();
        cancion.sonido = objeto.AddComponent<AudioSource>();
        cancion.sonido_reproductor = objeto.AddComponent<AudioSource>();
        cancion.detector = objeto.AddComponent<BeatDetection>();
        // The detector analyses sonido, the first source, not sonido_reproductor.
        cancion.detector.audioSource = cancion.sonido;
        var inicio = cancion._controlInicio = Nuevo("inicio").AddComponent<ControlInicio>();
        var pausa = cancion._controlPausa = Nuevo("pausa").AddComponent<ControlPausa>();
        var ui = cancion._controlUI = Nuevo("ui").AddComponent<ControladorUI>();
        var gestor = cancion._gestorNotas = Nuevo("gestor").AddComponent<GestorCreacionNotas>();
        inicio._control = pausa._control = cancion;
        inicio._controlUI = pausa._controlUI = ui;
        ui._controlPausa = pausa;
        ui._cuenta = Texto("cuenta");
        ui._titulo = Texto("titulo");
        ui._porcentaje = Texto("porcentaje");
        ui._puntuacion = Texto("puntuacion");
        ui._barra = Nuevo("barra").AddComponent<Image>();
        ui._habilidad = Nuevo("habilidad").AddComponent<Image>();
        // The skill bar starts half full, and CambiarHabilidad then keeps it within 0 to 1.
        ui._habilidad.fillAmount = 0.5f;
        ui._menuPausa = Nuevo("menu pausa", null, false);
        pausa._controlMenuPausa = ui._menuPausa.AddComponent<ControladorMenuPausa>();
        pausa._controlMenuPausa._controlPausa = pausa;
        ui._menuFinal = Nuevo("menu final", null, false);
        pausa._controlMenuFinal = ui._menuFinal.AddComponent<ControladorMenuFinal>();
        // The summary is a child of the end menu, so it shows only while that menu is active.
        ui._resumenFinal = Texto("resumen", ui._menuFinal);
        gestor._prefabNota = Nota("nota");
        gestor._prefabSlide = Nota("slide");
        ui._indicadores = new controladorIndicador[3];
        gestor._detectores = new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject pista = Nuevo("pista " + (GestorCreacionNotas.TipoNota)i);
            // For i = 0, 1 and 2 the lanes stand at x = -2, 0 and 2, all at z = 100.
            pista.transform.position = new Vector3(2 * i - 2, 0, 100);
            gestor._detectores[i] = pista.transform;
            var indicador = ui._indicadores[i] = pista.AddComponent<controladorIndicador>();
            indicador.idIndicador = i;
            indicador._materialPistaDada = pista.AddComponent<MeshRenderer>();
            indicador._particula = pista.AddComponent<ParticleSystem>();
            indicador._controladorPistaEncendida = pista.AddComponent<ControlIndicadorPista>();
            indicador._controlPausa = pausa;
            indicador._controlUI = ui;
            indicador._controlCancion = cancion;
            indicador._colorPerfecto = new Color32(0, 255, 0, 255);
            indicador._colorBueno = new Color32(255, 255, 0, 255);
            indicador._colorMalo = new Color32(255, 0, 0, 255);
            var trigger = pista.AddComponent<BoxCollider>();
            trigger.isTrigger = true;
            // The trigger spans z 95 to 105. A note's box overlaps it while twice their z distance
            // is under 10 plus the note's length, e.g. under 5.5 apart for a note 1 long.
            trigger.size = new Vector3(1, 1, 10);
        }
    }

    /// <summary>
    /// Each note prefab keeps the default 1x1x1 box; GestorCreacionNotas stretches the box on
    /// slides' copies.
    /// </summary>
    static GameObject Nota(string nombre)
    {
        GameObject nota = Nuevo(nombre);
        nota.AddComponent<controladorNotas>();
        nota.AddComponent<BoxCollider>();
        return Engine.Prefab(nota);
    }
}
