// The start: does the engine's part. It registers the scenes, loads "splash", runs 60 frames a second
// and turns the commands typed on standard input, one a line, into the player's input.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Program
{
    public static void Main(string[] args)
    {
        // Relative paths given as arguments resolve against the working directory. With no
        // arguments, assets come from StreamingAssets beside the program and the save goes to
        // juego-ritmo under the local application data folder.
        Application.streamingAssetsPath = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "StreamingAssets"));
        Application.persistentDataPath = Path.GetFullPath(args.Length > 1 ? args[1]
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "juego-ritmo"));
        // Scenes must be registered before LoadScene, which looks up its builder by name.
        Escenas.Registrar();
        Engine.LoadScene("splash");
        string linea;
        // Frames run only on esperar, so every other command acts at once and its effects show in
        // the next esperar's frames. Blank lines are skipped.
        while ((linea = Console.ReadLine()) != null)
        {
            string[] orden = linea.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string respuesta = orden.Length == 0 ? null : Ejecutar(orden);
            if (respuesta != null) Console.WriteLine(respuesta);
        }
    }

    static string Ejecutar(string[] orden)
    {
        switch (orden[0])
        {
            case "esperar":
                // Invariant parsing accepts 1.5 under any locale. Run rounds to whole frames, so
                // 1.5 gives 90 frames and 0.001 gives none.
                if (orden.Length != 2 || !float.TryParse(orden[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float segundos) || segundos < 0)
                    return "esperar: hacen falta los segundos, p. ej. esperar 1.5";
                Engine.Run(segundos);
                return null;
            case "jugar": return ElegirUno(orden, Object.FindObjectsOfType<ControlElementoLista>(), e => e.OnClickCancion());
            case "favorito": return ElegirUno(orden, Object.FindObjectsOfType<ControlElementoLista>(), e => e.OnToggleChanged());
            // Sorted by idIndicador, so 0, 1 and 2 are the low, middle and high lanes.
            case "pulsar": return ElegirUno(orden, Pistas(), p => p.Clic());
            case "soltar": return ElegirUno(orden, Pistas(), p => p.Soltado());
            case "escape":
                // The release is only queued, and Input.GetKeyUp sees it during the next frame
                // alone.
                Engine.Release(KeyCode.Escape);
                return null;
            // The fixed index 0 picks the menu if it is shown. A hidden menu is not found, which
            // gives the nothing-on-screen reply.
            case "reanudar": return ElegirUno(new[] { orden[0], "0" }, Object.FindObjectsOfType<ControladorMenuPausa>(), m => m.OnClickReanudar());
            case "menu": return ElegirUno(new[] { orden[0], "0" }, Object.FindObjectsOfType<ControladorMenuFinal>(), m => m.OnClickMenu());
            case "fondo":
                // Going to the background and back: every active component with OnApplicationPause
                // gets true, then false.
                Engine.ApplicationPause(true);
                Engine.ApplicationPause(false);
                return null;
            default: return "orden desconocida: " + orden[0];
        }
    }

    static controladorIndicador[] Pistas() =>
        Object.FindObjectsOfType<controladorIndicador>().OrderBy(p => p.idIndicador).ToArray();

    /// Clicks the N-th of what is on screen; the menus' buttons have just one, shown or not.
    static string ElegirUno<T>(string[] orden, T[] opciones, Action<T> clic)
    {
        // Null means success. For example, pulsar 5 with three lanes answers that a number from 0
        // to 2 is needed.
        if (orden.Length != 2 || !int.TryParse(orden[1], out int n) || n < 0 || n >= opciones.Length)
            return opciones.Length == 0 ? orden[0] + ": no hay nada en pantalla para eso"
                : orden[0] + ": hace falta un número de 0 a " + (opciones.Length - 1);
        clic(opciones[n]);
        return null;
    }
}
