/*
 * One user's handle on a shared ABHandler: construction registers it in the handler's set and
 * Dispose removes it, and that set is what RefCnt counts. Loads are forwarded unchanged, and
 * disposing twice has no further effect.
 */
using UnityEngine;

public class ABResRef
{
    private ABHandler handler;

    public ABResRef(ABHandler handler)
    {
        this.handler = handler;
        handler.AddRef(this);
    }

    public void Dispose()
    {
        handler.DelRef(this);
    }

    public Object LoadMainAsset()
    {
        return handler.LoadMainAsset();
    }

    public T LoadMainAsset<T>() where T : Object
    {
        return handler.LoadMainAsset<T>();
    }

    public Object Load(string assetName)
    {
        return handler.Load(assetName);
    }

    public T Load<T>(string assetName) where T : Object
    {
        return handler.Load<T>(assetName);
    }
}
