/*
 * Base for list adapters with a single row type. It loads the row prefab from the URI its subclass
 * supplies and keeps the click callback that the rows use.
 */
using SeldaDex.Basics;
using SeldaDex.Services;
using System;
using UnityEngine;

public abstract class BasePlainListAdapter : BaseAdapter
{
    protected Action<int> itemClickCallback;
    protected ResourceURI itemRes;
    public BasePlainListAdapter()
    {
        // In C#, a virtual call in a base constructor runs the subclass override before the
        // subclass constructor body. So GetItemResource must not depend on fields set there.
        itemRes = GetItemResource();
    }
    protected abstract ResourceURI GetItemResource();
    public virtual void OnClick(Action<int> callback)
    {
        itemClickCallback = callback;
    }
    protected virtual GameObject CreateGameObject()
    {
        if (itemRes != null)
            return GameObject.Instantiate(GameSystem.Instance.assetService.LoadAssetByURI<GameObject>(itemRes));
        return null;
    }
    public override int GetObjectType(int index)
    {
        return 0;
    }

    public override int GetObjectTypeCount()
    {
        return 1;
    }
}
