/*
 * Public static fields hold one shared reference per controller, null until some code assigns
 * them.
 */
using UnityEngine;

public static class WrapperStatico {

	public static ControlPausa _controlPausa;
	public static controladorCancion _controlCancion;
	public static GestorCreacionNotas _gestorNotas;
	public static ControlInicio _controlInicio;
    public static ControladorUI _controlUI;
}
