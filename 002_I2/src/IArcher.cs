/*
 * Callback contract that receives an arrow hit together with a list of enemy objects.
 */
using UnityEngine;
using System.Collections.Generic;

public interface IArcher
{
    void OnArrowHit(Arrow aArrow, List<GameObject> aEnemyList);
}
