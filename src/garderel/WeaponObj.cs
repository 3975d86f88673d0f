/*
 * Weapon models attached to a character. Initialize releases any current weapons and creates one
 * pooled model per positive id, parented to the socket named in its config under the given parent.
 * It also keeps a material snapshot for each weapon. Material replace and restore calls are
 * forwarded to every snapshot.
 */
using System.Collections.Generic;
using UnityEngine;
using Util;

namespace garderel
{
    public class WeaponObj
    {
        List<GameObject> m_objs = new List<GameObject>();
        List<UserDefineData> m_defines = new List<UserDefineData>();

        public void Initialize(int[] weaponIds, Transform parent)
        {
            UnInitialize();
            for (int i = 0; i < weaponIds.Length; i++)
            {
                // Ids of zero or less are skipped, so {0, 5} creates only the weapon for id 5.
                if (weaponIds[i] <= 0)
                {
                    continue;
                }
                var weaponRes = CSingleton<tab.objRes>.Inst().Find(weaponIds[i]);
                string name = weaponRes.name.ToLower();
                string res = GamePath.asset.weapon.path + name;
                GameObject go = GameObjPool.Instance.CreateObjSync(res, name, true);
                Transform p = UnityHelper.FindChild(parent, weaponRes.weaponSocket);
                go.transform.Show(p);

                m_objs.Add(go);
                _PoolMarker marker = go.GetComponent<_PoolMarker>();
                // The snapshot lives on the pooled instance's marker and is created only the first
                // time that instance is used.
                UserDefineData ud = marker.__userDefineData as UserDefineData;
                if (ud == null)
                {
                    marker.__userDefineData = ud = new UserDefineData(go);
                }
                m_defines.Add(ud);
            }
            // Restoring at the end resets reused instances whose materials a previous owner may
            // have replaced.
            RestoreAllMaterial();
        }

        public void UnInitialize()
        {
            m_defines.Clear();
            for (int i = 0; i < m_objs.Count; i++)
            {
                GameObjPool.Instance.DestroyObj(m_objs[i]);
            }
            m_objs.Clear();
        }

        public void ReplaceAllMaterial(Material material)
        {
            for (int i = 0; i < m_defines.Count; i++)
            {
                m_defines[i].ReplaceAllMaterial(material);
            }
        }

        public void RestoreAllMaterial()
        {
            for (int i = 0; i < m_defines.Count; i++)
            {
                m_defines[i].RestoreAllMaterial();
            }
        }
    }
}
