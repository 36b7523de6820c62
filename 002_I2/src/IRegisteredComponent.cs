/*
 * Implementers report the Type they register under as their base class.
 */
using UnityEngine;
using System;

public interface IRegisteredComponent
{
    Type GetRegisteredComponentBaseClassType();
}
