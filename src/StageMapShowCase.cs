/*
 * Records the world positions of the children of its Tracker child once, on wake, and walks a
 * cursor over them for the menu camera scan. ResetCase puts the cursor at 0, MoveNext advances it,
 * HasNext reports whether it is still inside the list, and GetCurrentCusor returns the point under
 * it, or Vector3.zero when the cursor is out of range.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SeldaDex.Basics;
using SeldaDex.Components;

/// <summary>
/// 本类的作用是提供一个地图展示的对象，可以遍历tracker中的点。
/// </summary>
public class StageMapShowCase : BaseObject
{
    private List<Vector3> trackerPointList;
    private int trackerCusor;

    // 初始化
    protected override void OnAwake()
    {
        base.OnAwake();
        trackerPointList = new List<Vector3>();

        Transform trackerTransform = FindComponent<Transform>("Tracker");
        for(int i = 0; i < trackerTransform.childCount; i++)
        {
            trackerPointList.Add(trackerTransform.GetChild(i).position);
        }
    }

    // 使用这个方法来询问是否还有下一个点可以对应。
    public bool HasNext()
    {
        return trackerCusor < trackerPointList.Count;
    }

    // 使用这个方法来获得当前光标轮到的地图点位置。
    public Vector3 GetCurrentCusor()
    {
        if(trackerPointList.Count > 0 && (trackerCusor < trackerPointList.Count)) 
        {
            return trackerPointList[trackerCusor];
        }
        
        return Vector3.zero;
    }

    public void MoveNext()
    {
        trackerCusor++;
    }

    /// 重置遍历
    public void ResetCase()
    {
        trackerCusor = 0;
    }
}
