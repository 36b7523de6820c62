/*
 * Adds nothing to PreloaderData, so it preloads and unloads exactly as the base class does.
 */
using UnityEngine;
using FrimaEngine;

public class GameplayPreloader : PreloaderData
{
    
}
