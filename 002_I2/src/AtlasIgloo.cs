/*
 * Atlas type that fixes the base atlas's generic parameter to EScreenResolution.
 */
using FrimaEngine;
using UnityEngine;

public class AtlasIgloo : AbstractAtlasIgloo<EScreenResolution> { }
