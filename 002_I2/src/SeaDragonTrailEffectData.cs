/*
 * Adds nothing to TrailEffectData; the trail reads its values from power data.
 */
using FrimaEngine;

public class SeaDragonTrailEffectData : TrailEffectData
{
}
