/// <summary>
/// Camera states IDLE, MOVETO and FOLLOWTARGET, with COUNT equal to three.
/// </summary>
public enum CAM_STATE
{
	IDLE,
	MOVETO,
	FOLLOWTARGET,
	COUNT,
};
