/*
 * Reads a named public property of a held object by reflection and reports whether it currently
 * equals the stored value, using that value's Equals.
 */
using UnityEngine;
using System;

public class ActionCondition
{
	object mObject;
	string mProperty;
	object mValue;
	
	public ActionCondition(object aObject, string aPropertyName, object aValue)
	{
		mObject = aObject;
		mProperty = aPropertyName;
		mValue = aValue;
	}
	
	public bool TestCondition()
	{
		Type type = mObject.GetType();
		
		var info = type.GetProperty(mProperty);
		var val = info.GetValue(mObject, null);
		
		return mValue.Equals(val);
	}
}
