/*
 * Settings for Chimera of Courtesy; adds nothing to the base PowerData fields.
 */
using FrimaEngine;

public class ChimeraOfCourtesyData : PowerData
{

}
