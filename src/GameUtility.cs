using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 常用工具：按名字或路径深度查找子物体、递归改层、延时调用、世界坐标转 UI 坐标。
/// </summary>
public static class GameUtility
{
    /// <summary>
    /// Finds a descendant by name or by path ("a/b/c"); the first part of a path may be any
    /// descendant, depth first. Null if there is none.
    /// </summary>
    public static Transform FindDeepChild(this GameObject target, string path)
    {
        Transform root = target.transform;
        Transform found = root.Find(path);
        if (found != null)
        {
            return found;
        }
        for (int i = 0; i < root.childCount; i++)
        {
            found = FindDeepChild(root.GetChild(i).gameObject, path);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    public static T FindDeepChild<T>(this GameObject target, string path) where T : Component
    {
        Transform found = FindDeepChild(target, path);
        if (found == null)
        {
            return null;
        }
        if (typeof(T) == typeof(Transform))
        {
            return found as T;
        }
        return found.GetComponent<T>();
    }

    public static void ChangeLayerRecursively(Transform target, int layer)
    {
        target.gameObject.layer = layer;
        for (int i = 0; i < target.childCount; i++)
        {
            ChangeLayerRecursively(target.GetChild(i), layer);
        }
    }

    public static IEnumerator DelayToInvokeDo(Action action, float delaySeconds)
    {
        yield return new WaitForSeconds(delaySeconds);
        action();
    }

    /// <summary>
    /// The UI-camera world point over the screen point where modelCam sees worldPos.
    /// </summary>
    public static Vector3 World2UI(Vector3 worldPos, Camera modelCam, Camera uiCam)
    {
        Vector3 screenPos = modelCam.WorldToScreenPoint(worldPos);
        screenPos.z = 0f;
        return uiCam.ScreenToWorldPoint(screenPos);
    }
}
