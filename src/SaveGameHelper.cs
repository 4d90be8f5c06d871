/*
 * Keeps the save as one XElement tree in memory. Init must run before any getter or setter, since
 * they all use that tree; it loads partida.xml from the persistent data folder or starts an empty
 * Partida root. Strings are child elements named by key. A list is an element holding one
 * XmlSerializer element per item, under the item name given. Each Set rewrites the whole file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// The player's save: named strings and named lists of named items, in one XML file under
/// Application.persistentDataPath, written on each Set.
/// </summary>
public class SaveGameHelper
{
    public static SaveGameHelper Instance { get; } = new SaveGameHelper();

    private static readonly XmlSerializerNamespaces sinEspacios = new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty });
    private XElement partida;

    private string Fichero => Path.Combine(Application.persistentDataPath, "partida.xml");

    public void Init()
    {
        partida = SaveExists() ? XElement.Load(Fichero) : new XElement("Partida");
    }

    public bool SaveExists()
    {
        return File.Exists(Fichero);
    }

    public string GetString(string clave)
    {
        // A missing key gives an empty string, never null.
        return (string)partida.Element(clave) ?? string.Empty;
    }

    public void SetString(string clave, string valor)
    {
        partida.SetElementValue(clave, valor);
        Guardar();
    }

    public void GetList<T>(string lista, string elemento, ref List<T> destino)
    {
        XmlSerializer serializador = new XmlSerializer(typeof(T), new XmlRootAttribute(elemento));
        XElement nodo = partida.Element(lista);
        if (nodo != null)
        {
            // When the list is absent, destino is left as it was, so the caller's defaults stand.
            destino = nodo.Elements(elemento).Select(e => (T)serializador.Deserialize(e.CreateReader())).ToList();
        }
    }

    public void SetList<T>(string lista, string elemento, List<T> origen)
    {
        XmlSerializer serializador = new XmlSerializer(typeof(T), new XmlRootAttribute(elemento));
        XElement nodo = new XElement(lista);
        foreach (T item in origen)
        {
            XDocument documento = new XDocument();
            using (XmlWriter escritor = documento.CreateWriter())
            {
                // sinEspacios keeps the xsi and xsd namespace declarations off each item.
                serializador.Serialize(escritor, item, sinEspacios);
            }
            nodo.Add(documento.Root);
        }
        // The old list is removed before the new one is added, so each name holds a single list.
        partida.Element(lista)?.Remove();
        partida.Add(nodo);
        Guardar();
    }

    private void Guardar()
    {
        // Created first, since saving into a missing folder would fail.
        Directory.CreateDirectory(Application.persistentDataPath);
        partida.Save(Fichero);
    }
}
