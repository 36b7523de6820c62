/*
 * Observer subject that registers, removes and notifies ITypedObserver<K> instances, with or
 * without data.
 */
using UnityEngine;

public interface ITypedNotifier<T, K> where T : ITypedObserver<K>
{
    void Observe(T observer);
    void Remove(T observer);
    void Notify(K data);
    void Notify();
}
