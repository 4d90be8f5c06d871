/*
 * Handles one lane's hit indicator. The lane buttons call Clic and Soltado, which tint the lane
 * and switch the ControlIndicadorPista flag that notes poll. Notes entering the trigger are bound
 * to this indicator and marked as slide or single note. Notes leaving it are scored as misses
 * where due and then destroyed. The Control methods keep counters, streaks, score and skill in
 * ControladorUI, and the Particula methods play the matching colored effect.
 */
using UnityEngine;
using System;
using UnityEngine.SocialPlatforms;

public class controladorIndicador : MonoBehaviour {

	/**Variables publicas**/
    public MeshRenderer _materialPistaDada;
    public ParticleSystem _particula;

	public Color32 _colorBueno;
	public Color32 _colorMalo;
	public Color32 _colorPerfecto;

	/// <summary>
	/// The Control methods increment these totals and reset the streak counters of the other two
	/// results.
	/// </summary>
	public int contadorFallidasTotales;
	public int contadorPerfectasTotales;
	public int contadorBuenasTotales;

    private int contadorFallidasSeguidas;
	private int contadorPerfectasSeguidas;
	private int contadorBuenasSeguidas;

    private Color COLORPULSADO = new Color(1, 0, 0, 0.38f);//Color de la pista cuando la pulso
    private Color COLORSOLTADO = new Color(1, 0, 0, 0); //Color de la pista cuando la suelto

    public ControlPausa _controlPausa;
    public ControladorUI _controlUI;
    public controladorCancion _controlCancion;
    public ControlIndicadorPista _controladorPistaEncendida;
    public int idIndicador;

	/// <summary>
	/// Stops the effect every frame while paused, including a looping slide effect.
	/// </summary>
	private void Update()
	{
		if (_controlPausa.Pausado)
		{
			DetenerParticula ();
		}
	}
		
    // Llamado desde los botones cuando el usuario hace click en uno de ellos
    public void Clic()
    {  
        // Presses are ignored while paused, after the end menu is up, or before the level has
        // started. Soltado has no such check, so releasing a button always clears the lane.
        if(!_controlPausa.Pausado && !_controlCancion.MostradoMenuFinal && _controlCancion._controlInicio.Iniciado)
        {
            _materialPistaDada.material.SetColor("_Color", COLORPULSADO); //semi transparente            
            _controladorPistaEncendida.Activo = true;
        }        
    }

    //Llamado desde los botones cuando el usuario deja de pulsarlos
    public void Soltado()
    {
        _materialPistaDada.material.SetColor("_Color", COLORSOLTADO); //Transparente
        _controladorPistaEncendida.Activo = false;
    }

	public void DetenerParticula()
	{
        _particula.Stop(true);
	}

	/// <summary>
	/// Each Particula method stops any running effect, children included, and restarts it in its
	/// own color, so a new result replaces the previous effect. loop is true only for a held slide.
	/// </summary>
	public void ParticulaPerfecta(bool loop = false)
	{
        if (_particula.isPlaying) { _particula.Stop(true); }

        if (!_particula.isPlaying)
        {
            _particula.loop = loop;
            _particula.startColor = _colorPerfecto;
            _particula.Play(true);
        }
	}

	public void ParticulaBien()
	{
        if (_particula.isPlaying) { _particula.Stop(true); }

        if (!_particula.isPlaying)
        {
            _particula.loop = false;
            _particula.startColor = _colorBueno;
            _particula.Play(true);
        }

	}

	public void ParticulaMal(bool loop = false)
	{
        if (_particula.isPlaying) { _particula.Stop(true); }

        if (!_particula.isPlaying)
        {
            _particula.loop = loop;
            _particula.startColor = _colorMalo;
            _particula.Play(true);
        }
	}
		
    //Al coincidir una nota con uno de los detectores entra
    public void OnTriggerEnter(Collider collision)
    {
        // Every note tag stores this indicator on the note so the note's own Update can poll this
        // lane. Objects with other tags are left alone.
        switch (collision.gameObject.tag)
        {
            case "Alto":
                collision.gameObject.GetComponent<controladorNotas>().Slide = false;
                collision.gameObject.GetComponent<controladorNotas>()._detector = this;
                break;
            case "Medio":
                collision.gameObject.GetComponent<controladorNotas>().Slide = false ;
                collision.gameObject.GetComponent<controladorNotas>()._detector = this;
                break;
            case "Bajo":
                collision.gameObject.GetComponent<controladorNotas>().Slide = false;
                collision.gameObject.GetComponent<controladorNotas>()._detector = this;
                break;
            case "Slide Alto":
                collision.gameObject.GetComponent<controladorNotas>().Slide = true;
                collision.gameObject.GetComponent<controladorNotas>()._detector = this;
                break;
            case "Slide Medio":
                collision.gameObject.GetComponent<controladorNotas>().Slide = true;
                collision.gameObject.GetComponent<controladorNotas>()._detector = this;
                break;
            case "Slide Bajo":
                collision.gameObject.GetComponent<controladorNotas>().Slide = true;
                collision.gameObject.GetComponent<controladorNotas>()._detector = this;
                break;
            default:
                break;
        }
    }
    
    //Cuando la nota sale del trigger que activa las fallidas
    public void OnTriggerExit(Collider collision)
    {
        //Si ha entrado en contacto con el trigger y tiene que hacer algo, es un slide
        if (collision.gameObject.tag.Contains("Slide"))
        {
            // A slide counts as a miss only if it was never clicked. A clicked slide leaves
            // without a penalty.
            DetenerParticula();
            if(!collision.gameObject.GetComponent<controladorNotas>()._haHechoClickAlgunaVez)
                ControlFallidas();
        }
        else //sino es una nota sola
        {
            //pero si no ha echo click ha fallado, y si ha echo click ya no cuenta como fallada
            switch (collision.gameObject.tag)
            {
                // Any single-note tag leaving the trigger always counts as a miss here.
                case "Alto": ControlFallidas(); break;
                case "Medio": ControlFallidas(); break;
                case "Bajo": ControlFallidas(); break;
                default: break;
            }
        }              
        // Every object leaving the trigger is destroyed, whatever its tag.
        Destroy(collision.gameObject); //borro la nota
    }

	/// <summary>
	/// A miss resets the other two streaks and lowers skill.
	/// </summary>
	public void ControlFallidas(bool part = true)
	{
        if (part) { ParticulaMal(); }
        contadorFallidasTotales += 1;
        contadorFallidasSeguidas += 1;
        contadorPerfectasSeguidas = 0;
        contadorBuenasSeguidas = 0;
        _controlUI.RestarHabilidad();
	}

	/// <summary>
	/// Slide clicks call this with part false after starting a looping perfect effect themselves. A
	/// perfect adds 100 points, while ControlBuenas adds 50.
	/// </summary>
	public void ControlPerfectas(bool part = true)
	{
        if (part) { ParticulaPerfecta(); }
        contadorPerfectasTotales += 1;
        contadorFallidasSeguidas = 0;
        contadorPerfectasSeguidas += 1;
        contadorBuenasSeguidas = 0;
        _controlUI.AñadirPuntuacion(100);
        _controlUI.SumarHabilidadPerfecto();
	}

	public void ControlBuenas(bool part = true)
	{
        if (part) { ParticulaBien(); }
        contadorBuenasTotales += 1;
        contadorFallidasSeguidas = 0;
        contadorBuenasSeguidas += 1;
        contadorPerfectasSeguidas = 0;
        _controlUI.AñadirPuntuacion(50);
        _controlUI.SumarHabilidadBien();		
	}

}
