/*
 * Base for crowd-control effects: callers drive OnEnter, OnUpdate and OnInterrupted, and
 * subclasses signal the end by calling OnBehaviorDone, which raises BehaviorDone.
 */
using System;
using UnityEngine;

public abstract class CrowdControledBehaviour : MonoBehaviour {
    public event Action BehaviorDone;
    
    public abstract void OnEnter(object[] aParams);
    public abstract void OnUpdate();
    public abstract void OnInterrupted();
    public abstract void Reset();

    protected void OnBehaviorDone()
    {
        if (BehaviorDone != null)
        {
            BehaviorDone();
        }
    }
}
