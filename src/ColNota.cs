/*
 * Exposes a controladorNotas reference, assigned from outside, for other components.
 */
using UnityEngine;

public class ColNota: MonoBehaviour
{
	public controladorNotas _controlador;
}
