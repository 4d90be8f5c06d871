using System.Xml.Serialization;

/// <summary>
/// One song, as the bundled list and the save hold it.
/// </summary>
[XmlType("Cancion")]
public class InfoCancion
{
    public string Nombre;
    public string Ruta; // full path of its audio file
    public int Estrellas; // stars lit in the list
    public bool Favorita;
    public bool Incluida;
}
