using UnityEngine;
using AllalorEngine;

public class GameplayPreloader : PreloaderData
{
    
}
