/*
 * Sets this object's renderer material color to the chosen color once, at Start.
 */
using UnityEngine;

public class ChangeColorRenderer : MonoBehaviour 
{
    public Color m_ColorPicked;

    void Start () 
    {
        GetComponent<Renderer>().material.color = m_ColorPicked;
    }
}
