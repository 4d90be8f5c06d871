/*
 * Drives a rhythm level from a loaded song. Start copies settings and the clip from the "datos"
 * object into two audio sources, publishes this component and its collaborators through
 * WrapperStatico, clamps the note speed and hands a lead-in time to ControlInicio. One source
 * feeds BeatDetection, whose callback routes hi-hat, snare and kick events to Altos, Medios and
 * Bajos. Each of those times the gap since its band's previous beat and asks GestorCreacionNotas
 * for a slide or a single note. Update drives the progress display from the playback source and
 * raises the end menu once playback stops on its own.
 */
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

public class controladorCancion : MonoBehaviour {

    public AudioSource sonido;
    public AudioSource sonido_reproductor;

    public BeatDetection detector;

    public float sensibilidadDebajoMedia = .1f; //Sensibility for the lower slides
    public float sensibilidadEncimaMedia = .1f; //Sensibility for the upper slides

    public float velocidadNotas = 5; //Notes speed
    public float distancia = 50; //Distance between the note start point and the detector position

    /// <summary>
    /// Timing state for the kick band, repeated for Medios and Altos: the latest gap, the realtime
    /// of the previous beat, the previous gap, and the mean of the two gaps used for the slide
    /// test.
    /// </summary>
    private float tiempoEsperadoBajos;
    private float tiempoPasadoSlideBajos;
    private float tiempoAnteriorLlamadaBajos;
    private float tiempoPasadoAnteriorBajos;
    private float mediaTiempoSlidesBajos;

    private float tiempoEsperadoMedios;
    private float tiempoPasadoSlideMedios;
    private float tiempoAnteriorLlamadaMedios;
    private float tiempoPasadoAnteriorMedios;
    private float mediaTiempoSlidesMedios;

    private float tiempoEsperadoAltos;
    private float tiempoPasadoSlideAltos;
    private float tiempoAnteriorLlamadaAltos;
    private float tiempoPasadoAnteriorAltos;
    private float mediaTiempoSlidesAltos;

    public bool permitirSlides;

    private bool mostradomenu;
    /// <summary>
    /// Set once the playback source has started or resumed, so Update cannot show the end menu
    /// before the song has ever played.
    /// </summary>
    private bool reproducido;
    /// <summary>
    /// Set by PausarReproductor and cleared on play or resume, so a paused, silent source is not
    /// taken as the end of the song.
    /// </summary>
    private bool pausado;

    /// <summary>
    /// Read by the note and indicator scripts to stop accepting input once the end menu is up.
    /// </summary>
    public bool MostradoMenuFinal
    {
        get { return mostradomenu; }
    }
    
    private StaticDatosCancion datos;

    public ControladorUI _controlUI;
    public ControlInicio _controlInicio;
    public ControlPausa _controlPausa;
    public GestorCreacionNotas _gestorNotas;

	void Start () 
    {
        // Spawned note scripts copy these references from WrapperStatico in their own Start.
        WrapperStatico._controlCancion = this;
        WrapperStatico._controlPausa = _controlPausa;
        WrapperStatico._controlInicio = _controlInicio;
        WrapperStatico._gestorNotas = _gestorNotas;
        WrapperStatico._controlUI = _controlUI;
        // GameObject.Find returns null when no object has this name, and the next lines would then
        // throw.
        datos = GameObject.Find("datos").GetComponent<StaticDatosCancion>();
        permitirSlides = datos.m_permitirSlides;
        velocidadNotas = datos.m_velocidadNotas;
        sonido.clip = datos.m_cancionCargada; //Song for the Detector
        sonido_reproductor.clip = datos.m_cancionCargada; //Song from player

        _controlUI.PonerTituloCancion(sonido.clip.name);
        // Subscribes through GetComponent on this GameObject rather than through the detector
        // field.
        gameObject.GetComponent<BeatDetection>().CallBackFunction += CallbackBeatDetector; //asign a delegete function when every beat is detected

        // Together with the next check, this clamps the speed into the range distancia/3 to
        // distancia. With distancia 50, the default speed of 5 is raised to about 16.67.
        if (velocidadNotas > distancia) 
        {
            velocidadNotas = distancia; //nunca pueden ser mas rapidas que la distancia
        }

        if (velocidadNotas < distancia / 3)
        {
            velocidadNotas = distancia / 3; //que siempre haya al menos 3 notas en pantalla
        }

        // Reduces to distancia / velocidadNotas, the seconds a note needs to cover the distance,
        // which the clamps keep between 1 and 3. For example, speed 16.67 over 50 gives 3 seconds.
        float tiempoEspera = (distancia / 3) * 3 / velocidadNotas;

        mostradomenu = false;
        reproducido = false;
        _controlInicio.Empezar(tiempoEspera);
	}

    /// <summary>
    /// Other BeatDetection event types are ignored.
    /// </summary>
    public void CallbackBeatDetector(BeatDetection.EventInfo e)
    {
        switch(e.messageInfo)
        {
            case BeatDetection.EventType.HitHat:
                Altos();
                break;
            case BeatDetection.EventType.Snare:
                Medios();
                break;
            case BeatDetection.EventType.Kick:
                Bajos();
                break;
        }
    }

    /// <summary>
    /// The analysis source (sonido) and the playback source (sonido_reproductor) are controlled
    /// separately. Only the playback methods update reproducido and pausado.
    /// </summary>
    public void ReproducirAnalisis()
    {
        if (!sonido.isPlaying)
        {
            sonido.Play();
        }
    }

    public void ReproducirReproductor()
    {
        if (!sonido_reproductor.isPlaying)
        {
            sonido_reproductor.Play();
            reproducido = true;
            if (pausado) { pausado = false; }
        }
    }

    public void ReanudarAnalisis()
    {
        if (!sonido.isPlaying)
        {
            sonido.UnPause();
        }
    }

    public void ReanudarReproductor()
    {
        if (!sonido_reproductor.isPlaying)
        {
            sonido_reproductor.UnPause();
            reproducido = true;
            if (pausado) { pausado = false; }
        }
    }

    public void PausarAnalisis()
    {
        if (sonido.isPlaying)
        {
            sonido.Pause();
        }
    }

    public void PausarReproductor()
    {
        if (sonido_reproductor.isPlaying)
        {
            sonido_reproductor.Pause();
            pausado = true;
        }
    }

	/// <summary>
	/// Handles a kick by comparing the gap since the previous kick with the mean of this gap and
	/// the one before. A gap inside the sensitivity window around that mean becomes a slide, and
	/// any other gap becomes a single note. Medios and Altos repeat this for snare and hi-hat.
	/// </summary>
	public void Bajos()
	{
        if (!_controlPausa.Pausado)
        {
            // realtimeSinceStartup ignores timeScale. The previous time stays 0 until the first
            // kick, so the first gap is the time since startup. Beats during a pause return
            // without updating it, so the first gap after a pause includes the pause.
            tiempoPasadoSlideBajos = Time.realtimeSinceStartup - tiempoAnteriorLlamadaBajos;
            mediaTiempoSlidesBajos = CalcularPromedioSlidesBajos(tiempoPasadoSlideBajos);

            // Example with both sensitivities 0.1: gaps 0.5 then 0.55 give mean 0.525 and window
            // 0.425 to 0.625, so 0.55 is a slide. Gaps 0.5 then 1.2 give mean 0.85 and window 0.75
            // to 0.95, so 1.2 is a note.
            if (tiempoPasadoSlideBajos >= Mathf.Abs(mediaTiempoSlidesBajos - sensibilidadDebajoMedia) && tiempoPasadoSlideBajos <= Mathf.Abs(mediaTiempoSlidesBajos + sensibilidadEncimaMedia))
            {
                // With slides disabled, a beat that falls inside the window creates nothing at
                // all.
                if (permitirSlides)
                {
                    _gestorNotas.CrearSlide(GestorCreacionNotas.TipoNota.Bajo, tiempoPasadoSlideBajos);
                }
            }
            else
            {
                _gestorNotas.CrearNota(GestorCreacionNotas.TipoNota.Bajo, tiempoPasadoSlideBajos);
            }

            // Stored after the decision so that the next kick measures its gap from this one.
            tiempoAnteriorLlamadaBajos = Time.realtimeSinceStartup;
        }
	}
	public void Medios()
	{
        if (!_controlPausa.Pausado)
        {
            tiempoPasadoSlideMedios = Time.realtimeSinceStartup - tiempoAnteriorLlamadaMedios;
            mediaTiempoSlidesMedios = CalcularPromedioSlidesMedios(tiempoPasadoSlideMedios);

            if (tiempoPasadoSlideMedios >= Mathf.Abs(mediaTiempoSlidesMedios - sensibilidadDebajoMedia) && tiempoPasadoSlideMedios <= Mathf.Abs(mediaTiempoSlidesMedios + sensibilidadEncimaMedia))
            {
                if (permitirSlides)
                {
                    _gestorNotas.CrearSlide(GestorCreacionNotas.TipoNota.Medio, tiempoPasadoSlideMedios);
                }
            }
            else
            {
                _gestorNotas.CrearNota(GestorCreacionNotas.TipoNota.Medio, tiempoPasadoSlideMedios);
            }

            tiempoAnteriorLlamadaMedios = Time.realtimeSinceStartup;
        }
	}
	public void Altos()
	{
        if (!_controlPausa.Pausado)
        {
            tiempoPasadoSlideAltos = Time.realtimeSinceStartup - tiempoAnteriorLlamadaAltos;
            mediaTiempoSlidesAltos = CalcularPromedioSlidesAltos(tiempoPasadoSlideAltos);

            if (tiempoPasadoSlideAltos >= Mathf.Abs(mediaTiempoSlidesAltos - sensibilidadDebajoMedia) && tiempoPasadoSlideAltos <= Mathf.Abs(mediaTiempoSlidesAltos + sensibilidadEncimaMedia))
            {
                if (permitirSlides)
                {
                    _gestorNotas.CrearSlide(GestorCreacionNotas.TipoNota.Alto, tiempoPasadoSlideAltos);
                }
            }
            else
            {
                _gestorNotas.CrearNota(GestorCreacionNotas.TipoNota.Alto, tiempoPasadoSlideAltos);
            }
            tiempoAnteriorLlamadaAltos = Time.realtimeSinceStartup;
        }
	}

	/// <summary>
	/// Averages the new gap with the stored previous gap, then stores the new gap, so each call
	/// shifts the history. Call it once per beat.
	/// </summary>
	private float CalcularPromedioSlidesBajos(float tiempoPasado)
	{
        float resultado = (tiempoPasado + tiempoPasadoAnteriorBajos) / 2;
		tiempoPasadoAnteriorBajos = tiempoPasado;
		return resultado;
	}
	private float CalcularPromedioSlidesMedios(float tiempoPasado)
	{
		float resultado = (tiempoPasado + tiempoPasadoAnteriorMedios) / 2;
		tiempoPasadoAnteriorMedios = tiempoPasado;
		return resultado;
	}
	private float CalcularPromedioSlidesAltos(float tiempoPasado)
	{
		float resultado = (tiempoPasado + tiempoPasadoAnteriorAltos) / 2;
		tiempoPasadoAnteriorAltos = tiempoPasado;
		return resultado;
	}

    /// <summary>
    /// While the playback source plays, shows progress. Once it has stopped after having played,
    /// and not through PausarReproductor, shows the end menu a single time.
    /// </summary>
    private void Update()
    {
        if (sonido_reproductor.isPlaying)
        {
            // Example: 30 s into a 120 s clip gives 25, shown as "25" and as a bar value of 0.25.
            float porcentaje = sonido_reproductor.time * 100 / sonido_reproductor.clip.length;
            _controlUI.PonerPorcentaje(porcentaje.ToString("0"));
            _controlUI.ActualizarValorBarra(porcentaje / 100);
        }
        else 
        {
            if (!mostradomenu && reproducido && !pausado) 
            {
                _controlUI.MostrarMenuFinal();
                mostradomenu = true;
            }                                        
        }        
    }
}
