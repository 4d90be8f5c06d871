/*
 * Plays whole rounds of the game scene frame by frame and checks the countdown, notes made from
 * the song's hits, scoring, slides, pause and the end menu. Each test calls Jugar to reach the
 * game scene with one song. It then advances frames and reads results from the scene's components
 * and from the text written to pantalla. Nota finds notes by tag, so a test must keep exactly one
 * live note per tag when it calls it.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Tipo = GestorCreacionNotas.TipoNota;

public class Juego : Prueba
{
    const int Cuenta = 181; // frames from the game's first frame until the player source starts

    /// <summary>
    /// Returns, in output order, the bracketed name of each "[name]: se muestra" line; for example
    /// "[Bajo]: se muestra" gives "Bajo".
    /// </summary>
    string[] Creadas() => Regex.Matches(pantalla.ToString(), @"\[(.*)\]: se muestra").Select(m => m.Groups[1].Value).ToArray();

    /// <summary>
    /// Sorted by idIndicador so indexes stay stable; the tests use index 0 for the Bajo track, 1
    /// for Medio and 2 for Alto.
    /// </summary>
    static controladorIndicador[] Pistas => Object.FindObjectsOfType<controladorIndicador>().OrderBy(p => p.idIndicador).ToArray();

    /// <summary>
    /// Single throws when no note or several notes carry the tag, which fails the test.
    /// </summary>
    static controladorNotas Nota(string etiqueta) => Object.FindObjectsOfType<controladorNotas>().Single(n => n.tag == etiqueta);

    [Fact]
    public void ElInicioCuentaYAdelantaElAnalisisElTiempoDeLasNotas()
    {
        var cancion = Jugar(5);
        var ui = Uno<ControladorUI>();
        Assert.Equal("Prueba", ui._titulo.text);
        // After 58 frames the count still reads 3 and nothing plays; two frames later it reads 2
        // and sonido has started.
        Frames(58);
        Assert.Equal("3", ui._cuenta.text);
        Assert.False(cancion.sonido.isPlaying);
        Frames(2);
        Assert.Equal("2", ui._cuenta.text);
        Assert.True(cancion.sonido.isPlaying);
        Frames(60);
        Assert.Equal("1", ui._cuenta.text);
        Assert.False(cancion.sonido_reproductor.isPlaying);
        // 60 + 60 + 61 frames add up to Cuenta, when sonido_reproductor starts.
        Frames(Cuenta - 120);
        Assert.True(cancion.sonido_reproductor.isPlaying);
        // sonido started about two seconds before sonido_reproductor, so its time stays 2 ahead,
        // checked to one decimal.
        Assert.Equal(2, cancion.sonido.time - cancion.sonido_reproductor.time, 1);
    }

    [Fact]
    public void LosGolpesSeVuelvenNotasEnSuPistaQueAvanzanHaciaElla()
    {
        // Hits at 60, 1000 and 8000 Hz are expected to become Bajo, Medio and Alto notes, in that
        // order.
        Jugar(3, (0.3f, 60), (1f, 1000), (1.8f, 8000));
        Frames(60 + 130);
        Assert.Equal(new[] { "Bajo", "Medio", "Alto" }, Creadas());
        var nota = Nota("Alto");
        float z = nota.transform.position.z;
        Frames(6);
        Assert.Equal(z - 2.5f, nota.transform.position.z, 3);
    }

    [Fact]
    public void UnHuecoConstanteDaSlideYNadaSinSlidesNiEnPausa()
    {
        var cancion = Jugar(10);
        Frames(Cuenta);
        cancion.Bajos();
        Frames(60);
        cancion.Bajos();
        Frames(60);
        // The three calls are 60 frames apart; the third is expected to come out as a slide rather
        // than a plain note.
        cancion.Bajos();
        Frames(1);
        Assert.Equal(new[] { "Bajo", "Bajo", "Slide Bajo" }, Creadas());
        Assert.Equal(25, Nota("Slide Bajo").GetComponent<BoxCollider>().size.z, 1);
        cancion.permitirSlides = false;
        // 1 + 59 keeps the 60-frame gap, so with slides off this call must produce nothing, and so
        // must the Medios call made while paused.
        Frames(59);
        cancion.Bajos();
        Uno<ControladorUI>().MostrarMenuPausa();
        cancion.Medios();
        Frames(1);
        Assert.Equal(3, Creadas().Length);
    }

    [Fact]
    public void LaPistaSeEnciendeSoloTrasElInicioSinPausaYAntesDelFinal()
    {
        var cancion = Jugar(4);
        var pista = Pistas[0];
        pista.Clic();
        Assert.False(pista._controladorPistaEncendida.Activo);
        Frames(Cuenta);
        pista.Clic();
        Assert.True(pista._controladorPistaEncendida.Activo);
        Frames(1);
        // The lit track writes its colour to pantalla; the Bajo track is expected to show red at
        // alpha 0.38.
        Assert.Contains("pista Bajo: _Color RGBA(1.000, 0.000, 0.000, 0.380)", pantalla.ToString());
        pista.Soltado();
        Assert.False(pista._controladorPistaEncendida.Activo);
        Uno<ControladorUI>().MostrarMenuPausa();
        pista.Clic();
        Assert.False(pista._controladorPistaEncendida.Activo);
        Uno<ControladorMenuPausa>().OnClickReanudar();
        Hasta(() => cancion.MostradoMenuFinal);
        pista.Clic();
        Assert.False(pista._controladorPistaEncendida.Activo);
    }

    [Fact]
    public void UnaNotaPulsadaEsPerfectaOBuenaYSinPulsarEsFallo()
    {
        Jugar(20);
        Frames(Cuenta);
        var gestor = Uno<GestorCreacionNotas>();
        var ui = Uno<ControladorUI>();
        // Only two of these three requests are expected to show in the next frame.
        gestor.CrearNota(Tipo.Medio, 0);
        gestor.CrearNota(Tipo.Bajo, 0);
        gestor.CrearNota(Tipo.Alto, 0);
        Frames(1);
        Assert.Equal(2, Creadas().Length);
        var (medio, bajo) = (Nota("Medio"), Nota("Bajo"));
        // The Medio note is struck once it passes z 102 and counts as good; the Bajo note is
        // struck nearer, below z 101, and counts as perfect.
        Hasta(() => medio.transform.position.z < 102);
        Pistas[1].Clic();
        Hasta(() => bajo.transform.position.z < 101);
        Pistas[0].Clic();
        Frames(1);
        Assert.Equal(1, Pistas[1].contadorBuenasTotales);
        Assert.Equal(1, Pistas[0].contadorPerfectasTotales);
        Assert.Equal("150", ui._puntuacion.text);
        // Skill drops from 0.575 after the two hits to 0.525 after the missed Alto note, 0.05
        // lower.
        Assert.Equal(0.575f, ui._habilidad.fillAmount, 3);
        gestor.CrearNota(Tipo.Alto, 0);
        Frames(150);
        Assert.Equal(1, Pistas[2].contadorFallidasTotales);
        Assert.Equal(0.525f, ui._habilidad.fillAmount, 3);
        ui.MostrarMenuFinal();
        Assert.Equal("Puntuación 150: 1 perfectas, 1 buenas, 1 fallidas", ui._resumenFinal.text);
    }

    [Fact]
    public void UnSlideSostenidoPuntua100PorSegundoYSoloFallaSiNuncaSePulso()
    {
        Jugar(20);
        Frames(Cuenta);
        var gestor = Uno<GestorCreacionNotas>();
        var ui = Uno<ControladorUI>();
        gestor.CrearSlide(Tipo.Bajo, 0.4f);
        gestor.CrearSlide(Tipo.Medio, 0.4f);
        Pistas[0].Clic();
        Hasta(() => ui._puntuacion.text != null);
        Frames(1);
        int antes = int.Parse(ui._puntuacion.text);
        Frames(30);
        // 50 points over 30 frames is the test name's 100 per second when a frame lasts 1/60 s.
        Assert.Equal(antes + 50, int.Parse(ui._puntuacion.text));
        Assert.True(Pistas[0]._particula.isPlaying && Pistas[0]._particula.loop);
        Pistas[0].Soltado();
        Frames(1);
        antes = int.Parse(ui._puntuacion.text);
        Frames(5);
        Assert.Equal(antes, int.Parse(ui._puntuacion.text));
        Assert.False(Pistas[0]._particula.isPlaying);
        // Only the Medio slide, which was never pressed, counts as failed; the released Bajo slide
        // does not.
        Frames(120);
        Assert.Equal(0, Pistas[0].contadorFallidasTotales);
        Assert.Equal(1, Pistas[1].contadorFallidasTotales);
    }

    [Fact]
    public void EscapeYFondoPausanYReanudarCuentaYSigue()
    {
        var cancion = Jugar(20);
        Frames(Cuenta);
        Uno<GestorCreacionNotas>().CrearNota(Tipo.Bajo, 0);
        Frames(1);
        // Releasing Escape pauses the game: the menu shows, both sources stop and the note keeps
        // its z.
        Engine.Release(KeyCode.Escape);
        Frames(1);
        var ui = Uno<ControladorUI>();
        float z = Nota("Bajo").transform.position.z;
        Frames(30);
        Assert.True(ui._menuPausa.activeSelf);
        Assert.False(cancion.sonido.isPlaying || cancion.sonido_reproductor.isPlaying);
        Assert.Equal(z, Nota("Bajo").transform.position.z);
        Uno<ControladorMenuPausa>().OnClickReanudar();
        Assert.False(ui._menuPausa.activeSelf);
        // Resuming restarts the count, so the player starts again between 178 and 181 frames
        // later, about Cuenta.
        Assert.Equal("3", ui._cuenta.text);
        Frames(178);
        Assert.False(cancion.sonido_reproductor.isPlaying);
        Frames(3);
        Assert.True(cancion.sonido.isPlaying && cancion.sonido_reproductor.isPlaying);
        // Losing focus through ApplicationPause also opens the pause menu and stops the player.
        Engine.ApplicationPause(true);
        Assert.True(ui._menuPausa.activeSelf);
        Assert.False(cancion.sonido_reproductor.isPlaying);
    }

    [Fact]
    public void ElProgresoSigueAlReproductorYAlAcabarSaleElMenuFinalUnaVez()
    {
        var cancion = Jugar(4);
        var ui = Uno<ControladorUI>();
        Uno<GestorCreacionNotas>().CrearNota(Tipo.Alto, 0);
        // The Alto note made before the count ends goes unhit. Cuenta + 120 frames is expected to
        // put the player halfway through the four-second song.
        Frames(Cuenta + 120);
        Assert.Equal("50%", ui._porcentaje.text);
        Assert.Equal(0.5f, ui._barra.fillAmount, 2);
        Hasta(() => cancion.MostradoMenuFinal);
        Frames(10);
        // Ten frames after the end, the end menu must still have shown only once.
        Assert.Single(Regex.Matches(pantalla.ToString(), "menu final: se muestra"));
        Assert.Equal("Puntuación 0: 0 perfectas, 0 buenas, 1 fallidas", ui._resumenFinal.text);
        Engine.Release(KeyCode.Escape);
        Frames(2);
        // Escape from the end menu is expected to load the song menu; Uno throws unless exactly
        // one ControladorSubmenu exists.
        Uno<ControladorSubmenu>();
    }

    [Fact]
    public void ElMenuFinalNoSaleSiElReproductorSeParoEnPausaYSuBotonLlevaAlMenu()
    {
        var cancion = Jugar(4);
        Frames(Cuenta + 60);
        Uno<ControladorUI>().MostrarMenuPausa();
        // 300 frames outlast the four-second song, yet the end menu must not appear because the
        // player stopped while paused.
        Frames(300);
        Assert.False(cancion.MostradoMenuFinal);
        Uno<ControladorMenuFinal>().OnClickMenu();
        Frames(2);
        Uno<ControladorSubmenu>();
    }
}
