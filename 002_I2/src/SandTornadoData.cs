using UnityEngine;

// --------------------------------------------------------
//SandTornado Data
//--------------------------------------------------------

public class SandTornadoData : PowerData
{
}
