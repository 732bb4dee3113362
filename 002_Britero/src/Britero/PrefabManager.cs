/*
 * Caches prefabs loaded through Utils.AssetBundleLoad by name. Repeated GetPrefab calls for a name
 * return the same object until FreePrefab drops that entry; the next call then loads it again.
 */
using UnityEngine;
using System.Collections.Generic;
using Britero.Core;

namespace Britero
{
    public class PrefabManager
    {
        static private PrefabManager s_instance;
        private Dictionary<string, Object> m_loadedPrefabs = new Dictionary<string, Object>();

        // 单例模式，在类构造方法中进行初始化操作
        private PrefabManager()
        {
        }
        static public PrefabManager Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new PrefabManager();
                }
                return s_instance;
            }
        }

        public Object GetPrefab(string name)
        {
            if (m_loadedPrefabs.ContainsKey(name))
            {
                return m_loadedPrefabs[name];
            }
            else
            {
                Object obj = Utils.AssetBundleLoad<GameObject>(name);
                // The result is cached even when it is null, so a failed load is not retried until
                // FreePrefab removes that name.
                m_loadedPrefabs[name] = obj;
                return obj;
            }
        }

        public void FreePrefab(string name)
        {
            // Entries are shared by every caller. Scene.Destroy frees each name it used, which
            // also drops that name for any other scene still using it.
            if (m_loadedPrefabs.ContainsKey(name))
            {
                m_loadedPrefabs.Remove(name);
            }
        }
    }
}
