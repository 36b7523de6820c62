/*
 * Receiver side of ITypedNotifier, notified either with a K value or without one.
 */
using UnityEngine;

public interface ITypedObserver<K>
{
    void Notify(K data);
    void Notify();
}
