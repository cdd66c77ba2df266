/*
 * Instantiates one _UndeadObjects prefab, keeps it across scene loads and records every renderer
 * under it with the lightmapIndex it had then, so ReloadLightmaps can restore those indices later.
 * Active shows or hides a child chosen by an expendables value, and SetFloorMaterial tints
 * "room/floor".
 */
using UnityEngine;
using System.Collections.Generic;

public class UndeadObjects : MonoBehaviour
{
    public enum expendables { ANDYS_ROOM }

    static UndeadObjects m_Singleton;

    static readonly Color FLOOR_COLOR = new Color(0.6f, 0.5f, 0.4f, 1f);
    static readonly Color FLOOR_REWARD_COLOR = new Color(0.3f, 0.3f, 0.5f, 1f);

    // Every kept renderer with the lightmap it had when the objects were made.
    List<Renderer> m_Renderers = new List<Renderer>();
    List<int> m_LightmapIndices = new List<int>();

    public static UndeadObjects GetInstance()
    {
        if (m_Singleton == null)
        {
            GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/Game_Logic/_UndeadObjects", typeof(GameObject)));
            go.name = "#UndeadObjects";
            m_Singleton = go.GetComponent<UndeadObjects>();
            m_Singleton.KeepLightmaps(go.transform);
            DontDestroyOnLoad(go);
        }
        return m_Singleton;
    }

    void KeepLightmaps(Transform what)
    {
        // The walk includes the root and goes depth-first through all descendants.
        if (what.renderer != null)
        {
            m_Renderers.Add(what.renderer);
            m_LightmapIndices.Add(what.renderer.lightmapIndex);
        }
        for (int i = 0; i < what.childCount; i++)
        {
            KeepLightmaps(what.GetChild(i));
        }
    }

    public void Active(expendables which, bool state)
    {
        // The enum value is used as the child index, so the first value is the first child.
        GUI_Effects.ActiveTransform(transform.GetChild((int)which), state);
    }

    public void SetFloorMaterial(bool reward)
    {
        transform.Find("room/floor").renderer.material.color = reward ? FLOOR_REWARD_COLOR : FLOOR_COLOR;
    }

    public void ReloadLightmaps()
    {
        for (int i = 0; i < m_Renderers.Count; i++)
        {
            // The two lists are filled together, so index i holds the same renderer in both.
            m_Renderers[i].lightmapIndex = m_LightmapIndices[i];
        }
    }
}
