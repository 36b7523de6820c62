/*
 * Data-free PropertyAttribute used as a marker on serialized fields.
 */
using UnityEngine;

public class ReadOnlyAttribute : PropertyAttribute
{
	public ReadOnlyAttribute()
	{
	}
}
