/*
 * Restores baked lightmap settings onto a prefab's renderers when it wakes. Each stored renderer
 * gets its saved lightmap index, shifted by the static lastIndex, and its scale-offset, and then
 * the object is static-batched. m_applied keeps this from running twice on one instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrefabLightmapData : MonoBehaviour
{
    [System.Serializable]
    struct RendererInfo
    {
        public Renderer renderer;
        public int lightmapIndex;
        public Vector4 lightmapOffsetScale;
    }

    [SerializeField]
    RendererInfo[] m_RendererInfo;
    [SerializeField]
    private Texture2D[] m_FarLightmaps;
    [SerializeField]
    private Texture2D[] m_NearLightmaps;
    [SerializeField]
    public bool m_applied = false;

    public string prefName = string.Empty;


    public static Dictionary<int, bool> pList = new Dictionary<int, bool>();
    /// <summary>
    /// Shared by every instance, and its current value is added to each stored index; index 1 with
    /// lastIndex 3 sets 4.
    /// </summary>
    public static int lastIndex = 0;

    void Awake()
    {
        // With nothing stored, no lightmap change and no batching happen.
        if (m_RendererInfo == null || m_RendererInfo.Length == 0)
            return;

        // Apply lighting
        ApplyLightmaps();
    }

    void ApplyLightmaps()
    {
        if (m_applied)
        {
            return;
        }
        
        ApplyRendererInfo(m_RendererInfo, lastIndex);

        StaticBatchingUtility.Combine(this.gameObject);

        m_applied = true;
    }

    static void ApplyRendererInfo(RendererInfo[] infos, int lightmapOffsetIndex)
    {
        for (int i = 0; i < infos.Length; i++)
        {
            var info = infos[i];
            // Every stored renderer must be non-null, or this assignment throws.
            info.renderer.lightmapIndex = info.lightmapIndex + lightmapOffsetIndex;
            info.renderer.lightmapScaleOffset = info.lightmapOffsetScale;
        }
    }
}
