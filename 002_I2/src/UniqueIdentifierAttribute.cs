/*
 * Unity PropertyAttribute with no data; it only tags the field it decorates.
 */
using UnityEngine;

public class UniqueIdentifierAttribute : PropertyAttribute
{
    public UniqueIdentifierAttribute() { }
}
