/*
 * Carries one on/off flag, Activo, that other components set and read.
 */
using UnityEngine;

public class ControlIndicadorPista : MonoBehaviour
{
    private bool m_activo;
    public bool Activo { get { return m_activo; } set { m_activo = value; } }

}
