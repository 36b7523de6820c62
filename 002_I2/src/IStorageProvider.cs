/*
 * Asynchronous byte storage: read, write and clear report results through callbacks, which are
 * optional for write and clear.
 */
using System;

public interface IStorageProvider
{
    void Read(Action<EAsyncResult, byte[]> aResponseHandler);
    void Write(byte[] aData, Action<EAsyncResult> aResponseHandler = null);
    void Clear(Action<EAsyncResult> aResponseHandler = null);
}
