using UnityEngine;

/// <summary>
/// Moves a note toward the player along -Z and turns lane presses into a perfect, a good or a held
/// slide.
/// </summary>
public class controladorNotas : MonoBehaviour {

	public bool detectaClick; //Sirve para decirme si la nota esta a la distancia de detectar el click          
	public controladorIndicador _detector; //indicador que detecta cuando lo tocas

	public bool Slide; //bool para indicar que el trigger del indicador es un slide hay que mirarlo en OnTriggerEnter

    private bool restado; // Para saber si en el script del gestor de notas simultaneas encampado al padre 
    //ya hemos restado el contador por esta nota y que no nos reste por cada nota 3 veces (x y z)

	bool _clickSlide; //booleano que indicara si se ha hecho click al slide arribas para cambiar su color
	bool _clickNormal; //booleano que indicara si se ha hecho click a este slide 
	public bool _haHechoClickAlgunaVez; //booleano que indicara si se ha hecho clic o en normal o en slide en el ciclo de vida de esta nota

    private ControlPausa _controlPausa;
    private controladorCancion _controlCancion;
    private GestorCreacionNotas _gestorNotas;
    private ControlInicio _controlInicio;
    private ControladorUI _controlUI;

    private void Start()
    {
        _controlPausa = WrapperStatico._controlPausa;
        _controlCancion = WrapperStatico._controlCancion;
        _gestorNotas = WrapperStatico._gestorNotas;
        _controlInicio = WrapperStatico._controlInicio;
        _controlUI = WrapperStatico._controlUI;
    }
    
    // Update is called once per frame
    void Update () {		
        if (!_controlPausa.Pausado)
        {
            //movimiento en el eje Z
            gameObject.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - (_controlCancion.velocidadNotas * Time.deltaTime));
            // restado makes this decrement happen once per note, the first frame it is more than 3
            // units past z = 130.
            if (130 - transform.position.z > 3 & restado == false)
            {
                _gestorNotas.RestarContadorSimultanea();
                restado = true;
            }
            //detecta el punto en el que se puede pulsar la nota
            if (130 - transform.position.z > 28)
            {
                // The note becomes pressable below z = 102 (130 - 28).
                detectaClick = true;
            }
        }  

        if (!_controlPausa.Pausado && !_controlCancion.MostradoMenuFinal && _controlInicio.Iniciado)
        {
            // A held slide adds 100 points a second.
            if (Slide && _clickSlide)
            {
                _controlUI.AñadirPuntuacion(100 * Time.deltaTime);
            }
        }
        
        if (!_controlPausa.Pausado && !_controlCancion.MostradoMenuFinal && _controlInicio.Iniciado)
		{            
            // _detector stays null until the note enters a lane trigger.
            if (_detector != null)
            {
                //si el detector pistaActiva esta activa y hemos puesto la nota en el detector...
                if (_detector._controladorPistaEncendida.Activo && detectaClick)
                {
                    //si no hay notas normales seleccionadas y aun no he echo click nunca...
                    if (_clickNormal == false && _haHechoClickAlgunaVez == false)
                    {
                        //Hago click normal
                        Click();
                    }
                }
                else if (detectaClick && _haHechoClickAlgunaVez == true)
                {
                    //Cuando dejas de pulsar la nota que has soltado el
                    Soltado();
                }
            }
		}                
	}
		
	void Click()
	{
        if (Slide == false)
        {
            _clickNormal = true;
            _haHechoClickAlgunaVez = true;

			// A perfect needs z within 100 ± 0.7. Any other press inside the pressable zone counts
			// as good.
			if (transform.position.z <= 100.7f && transform.position.z >= 99.3f)
			{
				_detector.ControlPerfectas();
				Destroy (this.gameObject);
			} 
			else 
			{
				_detector.ControlBuenas();
				Destroy(gameObject);
			}            		                
        }
        else
        {
            _clickSlide = true;
            _haHechoClickAlgunaVez = true;

            //Hago clic en el slide
            //Hago que la partícula se encienda
            _detector.ParticulaPerfecta(true);
            // part = false keeps the looping slide particle from being replaced by a one-shot one.
            _detector.ControlPerfectas(false);
        }
	}

	//Método si sueltas la nota
	void Soltado()
	{
        //pero dejas sin darte cuenta de pulsar el slide
        if (Slide && _clickSlide)
        {            
            // _haHechoClickAlgunaVez stays true, so a released slide cannot be grabbed again and
            // is not counted as a miss on exit.
            _clickSlide = false;
            _detector.DetenerParticula();
            detectaClick = false;
        }
	}
}
