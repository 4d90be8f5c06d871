/*
 * Gives each game test a fresh engine, with its output captured in pantalla and the scenes
 * registered. A temporary folder supplies the song path (canciones) and the save path (partida).
 * Helpers write the bundled list, the save and WAV files, advance frames and find single
 * components. Jugar chains these helpers to reach the game scene with one song.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using NAudio.Wave;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// Each test gets its own song and save folders and the scenes built by ejemplo's builders.
public abstract class Prueba : IDisposable
{
    /// <summary>
    /// A new temporary folder for each test instance; Dispose deletes it with everything written
    /// below it.
    /// </summary>
    protected readonly string carpeta = Directory.CreateTempSubdirectory().FullName;
    protected readonly StringWriter pantalla = new StringWriter();

    /// <summary>
    /// Engine and the Application paths are static, so the assembly runs tests one at a time and
    /// each constructor resets them.
    /// </summary>
    protected Prueba()
    {
        Engine.Reset();
        Engine.Output = pantalla;
        Escenas.Registrar();
        Application.streamingAssetsPath = Directory.CreateDirectory(Path.Combine(carpeta, "canciones")).FullName;
        Application.persistentDataPath = Path.Combine(carpeta, "partida");
    }

    public void Dispose() => Directory.Delete(carpeta, true);

    protected static InfoCancion Cancion(string nombre, string ruta, bool incluida = true, int estrellas = 0, bool favorita = false) =>
        new InfoCancion { Nombre = nombre, Ruta = ruta, Incluida = incluida, Estrellas = estrellas, Favorita = favorita };

    /// The bundled list, in the save's XML.
    protected static void Incluidas(params InfoCancion[] canciones)
    {
        using (FileStream fichero = File.Create(Path.Combine(Application.streamingAssetsPath, "canciones.xml")))
            new XmlSerializer(typeof(List<InfoCancion>), new XmlRootAttribute("Canciones")).Serialize(fichero, canciones.ToList());
    }

    protected void Guardada(string version, params InfoCancion[] canciones)
    {
        SaveGameHelper.Instance.Init();
        SaveGameHelper.Instance.SetList("Canciones", "Cancion", canciones.ToList());
        // A null version leaves none in the save, so a test can watch the splash write one.
        if (version != null) SaveGameHelper.Instance.SetString("version", version);
    }

    protected static List<InfoCancion> LeerGuardada()
    {
        var lista = new List<InfoCancion>();
        SaveGameHelper.Instance.Init();
        SaveGameHelper.Instance.GetList("Canciones", "Cancion", ref lista);
        return lista;
    }

    /// A WAV with a short decaying tone of the given pitch at each given time.
    protected string Wav(string nombre, float segundos, params (float tiempo, float hz)[] golpes)
    {
        // Mono 44100 Hz float samples. Each hit adds 4410 samples (0.1 s) of sine at amplitude
        // 0.8, decaying with a 1000-sample time constant, and overlapping hits add up. A hit needs
        // 0.1 s before the end, or the index leaves the array. For example, 0.5 s gives 22050
        // samples.
        var muestras = new float[(int)(segundos * 44100)];
        foreach (var (tiempo, hz) in golpes)
            for (int i = 0; i < 4410; i++)
                muestras[(int)(tiempo * 44100) + i] += 0.8f * MathF.Sin(2 * MathF.PI * hz * i / 44100) * MathF.Exp(-i / 1000f);
        string ruta = Path.Combine(Application.streamingAssetsPath, nombre);
        using (var escritor = new WaveFileWriter(ruta, WaveFormat.CreateIeeeFloatWaveFormat(44100, 1)))
            escritor.WriteSamples(muestras, 0, muestras.Length);
        // Returns the bare name, so Ruta is relative to the song folder.
        return nombre;
    }

    protected static void Frames(int n)
    {
        for (int i = 0; i < n; i++) Engine.Frame();
    }

    protected static void Hasta(Func<bool> condicion)
    {
        // Gives up after 1200 frames without failing; the next assertion then reports it.
        for (int i = 0; i < 1200 && !condicion(); i++) Engine.Frame();
    }

    /// <summary>
    /// Includes inactive objects; Single throws on zero or several, so a bare call asserts that
    /// exactly one exists.
    /// </summary>
    protected static T Uno<T>() where T : Component => Object.FindObjectsOfType<T>(true).Single();

    protected static StaticDatosCancion Datos => GameObject.Find("datos").GetComponent<StaticDatosCancion>();

    protected static ControlElementoLista[] Elementos => Object.FindObjectsOfType<ControlElementoLista>();

    /// From the splash through the menu into the game scene with the first song, started.
    protected controladorCancion Jugar(float segundos, params (float, float)[] golpes)
    {
        // Waits three frames after loading the splash and two after choosing the first listed
        // song, then fetches the song controller.
        Incluidas(Cancion("Prueba", Wav("prueba.wav", segundos, golpes)));
        Engine.LoadScene("splash");
        Frames(3);
        Elementos[0].OnClickCancion();
        Frames(2);
        return Uno<controladorCancion>();
    }
}
