/*
 * Checks the splash and song menu: how the bundled list merges with the save and what the merge
 * writes back. It also checks which songs the menu lists, with their stars and favourite colour,
 * and that choosing a song loads its audio and opens the game.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SplashYMenu : Prueba
{
    [Fact]
    public void ElSplashMezclaLaPartidaGuardaLaVersionYCargaElMenu()
    {
        // B is bundled but not included; the save holds A with a missing path and C, which is not
        // bundled.
        Incluidas(Cancion("A", "a.wav"), Cancion("B", "b.wav", incluida: false));
        Guardada(null, Cancion("A", "/no/existe.wav", incluida: false, favorita: true), Cancion("C", "c.wav"));
        Engine.LoadScene("splash");
        Frames(2);

        var total = Datos.m_listaTotal;
        // The merge keeps only bundled songs and carries A's favourite over. Because the saved
        // path does not exist, it resets A to included with the bundled path under the song
        // folder.
        Assert.Equal(new[] { "A", "B" }, total.Select(c => c.Nombre));
        Assert.True(total[0].Favorita);
        Assert.True(total[0].Incluida);
        Assert.Equal(Path.Combine(Application.streamingAssetsPath, "a.wav"), total[0].Ruta);
        Assert.Equal(new[] { "A", "B" }, LeerGuardada().Select(c => c.Nombre));
        // The save had no version, so the splash is expected to write "2.1".
        Assert.Equal("2.1", SaveGameHelper.Instance.GetString("version"));
        Uno<ControladorSubmenu>();
        Uno<ControladorAudio>();
    }

    [Fact]
    public void LaMezclaGuardaIncluidaConVersionYRutasQueExisten()
    {
        string otra = Path.Combine(carpeta, "otra.wav");
        File.WriteAllText(otra, "");
        Incluidas(Cancion("A", "a.wav"));
        // With version 2.1 and an existing path, the saved Incluida false and its path survive the
        // merge.
        Guardada("2.1", Cancion("A", otra, incluida: false));
        Engine.LoadScene("splash");
        Frames(2);
        Assert.False(Datos.m_listaTotal[0].Incluida);
        Assert.Equal(otra, Datos.m_listaTotal[0].Ruta);

        Engine.Reset();
        Escenas.Registrar();
        // Without a save file the bundled entry comes back included.
        File.Delete(Path.Combine(Application.persistentDataPath, "partida.xml"));
        Engine.LoadScene("splash");
        Frames(2);
        Assert.True(Datos.m_listaTotal.Single().Incluida);
    }

    [Fact]
    public void ElMenuMuestraLasIncluidasConNombreEstrellasYFavorita()
    {
        Incluidas(Cancion("Fuera", "f.wav", incluida: false), Cancion("Tres", "t.wav", estrellas: 3), Cancion("Fav", "v.wav", favorita: true));
        Engine.LoadScene("splash");
        Frames(3);
        var elementos = Elementos;
        // Fuera is not included and gets no element; Tres shows three active stars.
        Assert.Equal(new[] { "Tres", "Fav" }, elementos.Select(e => e._nombre.text));
        Assert.Equal(3, elementos[0].estrellas.Count(e => e.activeSelf));
        // Grey marks a song that is not a favourite, white a favourite.
        Assert.Equal(Color.grey, elementos[0]._btnFav.color);
        Assert.Equal(Color.white, elementos[1]._btnFav.color);
    }

    [Fact]
    public void ElBotonFavoritoCambiaLaFavorita()
    {
        Incluidas(Cancion("A", "a.wav"));
        Engine.LoadScene("splash");
        Frames(3);
        var elemento = Elementos[0];
        elemento.OnToggleChanged();
        Assert.True(elemento._infocancion.Favorita);
        Assert.Equal(Color.white, elemento._btnFav.color);
        elemento.OnToggleChanged();
        Assert.False(Datos.m_listaTotal[0].Favorita);
        Assert.Equal(Color.grey, elemento._btnFav.color);
    }

    [Fact]
    public void ElegirUnaCancionLaCargaGuardaLaListaYAbreElJuego()
    {
        Incluidas(Cancion("A", Wav("a.wav", 0.5f)));
        Engine.LoadScene("splash");
        Frames(3);
        Elementos[0].OnToggleChanged();
        Elementos[0].OnClickCancion();
        Frames(2);

        Assert.Equal("A", Datos.m_cancionCargada.name);
        // 0.5 s at 44100 Hz gives 22050 samples.
        Assert.Equal(22050, Datos.m_cancionCargada.samples);
        Assert.Equal("A", Uno<ControladorUI>()._titulo.text);
        // The favourite set just before the click is found in the save afterwards.
        Assert.True(LeerGuardada()[0].Favorita);
        Uno<ControladorAudio>();
    }
}
