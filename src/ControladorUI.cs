/*
 * Shows the game scene's widgets, which Escenas wires in, and changes them when the song, pause
 * and lane controllers call in. The score is kept as a float and shown rounded, and the countdown
 * number hides itself in Update. The end menu adds up the hit counters of every indicator.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game scene's screen: countdown, title, progress, score, skill bar and the pause and end menus.
/// </summary>
public class ControladorUI : MonoBehaviour
{
    public Text _cuenta;
    public Text _titulo;
    public Text _porcentaje;
    public Text _puntuacion;
    public Text _resumenFinal;
    public Image _barra;
    public Image _habilidad;
    public GameObject _menuPausa;
    public GameObject _menuFinal;
    public ControlPausa _controlPausa;
    public controladorIndicador[] _indicadores;

    private float puntuacion;
    /// <summary>
    /// Time the last number was shown. Each new number restarts its second, so 3, 2 and 1 shown a
    /// second apart each stay their full second.
    /// </summary>
    private float ultimaCuenta;

    public void Mostrar3() { MostrarCuenta("3"); }
    public void Mostrar2() { MostrarCuenta("2"); }
    public void Mostrar1() { MostrarCuenta("1"); }

    private void MostrarCuenta(string numero)
    {
        _cuenta.text = numero;
        _cuenta.gameObject.SetActive(true);
        ultimaCuenta = Time.time;
    }

    void Update()
    {
        // The countdown's number goes a second after it was last shown.
        if (_cuenta.gameObject.activeSelf && Time.time - ultimaCuenta >= 1)
        {
            _cuenta.gameObject.SetActive(false);
        }
    }

    public void MostrarMenuPausa()
    {
        _controlPausa.Pausar();
        _menuPausa.SetActive(true);
    }

    public void MostrarMenuFinal()
    {
        int perfectas = 0, buenas = 0, fallidas = 0;
        foreach (controladorIndicador indicador in _indicadores)
        {
            perfectas += indicador.contadorPerfectasTotales;
            buenas += indicador.contadorBuenasTotales;
            fallidas += indicador.contadorFallidasTotales;
        }
        // ToString("0") rounds, e.g. a score of 1234.6 shows as 1235.
        _resumenFinal.text = "Puntuación " + puntuacion.ToString("0") + ": " + perfectas + " perfectas, " + buenas + " buenas, " + fallidas + " fallidas";
        _menuFinal.SetActive(true);
    }

    public void PonerTituloCancion(string titulo) { _titulo.text = titulo; }

    /// <summary>
    /// For example, "45" shows as 45%.
    /// </summary>
    public void PonerPorcentaje(string porcentaje) { _porcentaje.text = porcentaje + "%"; }

    public void ActualizarValorBarra(float valor) { _barra.fillAmount = valor; }

    public void AñadirPuntuacion(float puntos)
    {
        puntuacion += puntos;
        _puntuacion.text = puntuacion.ToString("0");
    }

    // Skill goes up on hits, more for a perfect, and down on a miss.
    public void SumarHabilidadPerfecto() { CambiarHabilidad(0.05f); }
    public void SumarHabilidadBien() { CambiarHabilidad(0.025f); }
    public void RestarHabilidad() { CambiarHabilidad(-0.05f); }

    private void CambiarHabilidad(float cambio)
    {
        // Clamp01 keeps the fill in range: 0.98 + 0.05 gives 1, and 0.02 - 0.05 gives 0.
        _habilidad.fillAmount = Mathf.Clamp01(_habilidad.fillAmount + cambio);
    }
}
