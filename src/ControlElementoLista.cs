/*
 * Shows one song's InfoCancion as a list row with its name, star icons and a favourite button
 * tinted white or grey. Clicking the row passes the song to the ControladorSubmenu, and toggling
 * flips Favorita on the held InfoCancion.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControlElementoLista: MonoBehaviour
{
    public ControladorSubmenu _controlador;

    public Text _nombre;
    public InfoCancion _infocancion;
    public Image _btnFav;
    public GameObject[] estrellas;

    public void SetItem(ref InfoCancion item)
    {
        _infocancion = item;
      
    }

    public void Mostrar()
    {
        // Turns on the first Estrellas star objects. For example, 3 activates estrellas[0] to
        // estrellas[2], and zero or a negative count activates none.
        int n = _infocancion.Estrellas;
        if (n > 0)
        {
            for (int i = 0; i < n; i++)
            {
                estrellas[i].SetActive(true);
            }
        }
         
        if (_infocancion.Favorita)
        {
            _btnFav.color = Color.white;
        }
        else
        {
            _btnFav.color = Color.grey;
        }
         _nombre.text = _infocancion.Nombre;

    }
	
	public void OnToggleChanged ()
    {
        ActualizarFavorito();

    }

    public void OnClickCancion()
    {
        _controlador.ElegirCancion(_infocancion);
    }
    void ActualizarFavorito()
    {
        // The button's tint holds the toggle state, so grey (not favourite) becomes white and
        // favourite on a click.
        if (_btnFav.color == Color.grey)
        {
            _infocancion.Favorita = true;
            _btnFav.color = Color.white;
        }
        else
        {
            _infocancion.Favorita = false;
            _btnFav.color = Color.grey;
        }
    }
}
