/*
 * Base for in-scene game objects. Initialize creates a root GameObject that persists across
 * models. CreateObj loads a pooled model under that root, along with its animations, sockets and
 * weapons. Detach returns the model to the pool, and UnInitialize also destroys the root. Because
 * CreateObj calls Detach first, one root can swap models repeatedly. Subclasses hook in through
 * OnInitGo once a model is fully set up and through OnUnInitGo at the start of every Detach.
 */
using System.Collections.Generic;
using UnityEngine;
using config;
using Util;
using garderel.simulate;

namespace garderel
{
    public abstract class IGameObj
    {
        public CoroutineHelper coroutineHelper = new CoroutineHelper();
        protected GameObject m_obj;
        protected Socket m_socket;
        protected WeaponObj weapon = new WeaponObj();
        protected SkinAnimation m_skinAnim = new SkinAnimation();

        protected UserDefineData m_define;
        protected EntityId m_entityId;

        /// <summary>
        /// Height above the root for any model not placed on the ground.
        /// </summary>
        public const float YFly = 1f;

        public GameObject root => m_root;
        public Transform transform => m_transform;
        public EntityId entityId => m_entityId;
        public GameObject obj => m_obj;
        public Socket socket => m_socket;
        public SkinAnimation skinAnim => m_skinAnim;
        public string name => root.name; 

        private GameObject m_root;

        private Transform m_transform;

        protected abstract void OnInitGo();

        protected abstract void OnUnInitGo();

        /// <summary>
        /// Clip names passed to Display; they match the names LoadClips gives clips, and idle is
        /// the clip one-shot animations return to.
        /// </summary>
        public const string win = "@win";
        public const string lose = "@lose";
        public const string show = "@show";
        public const string move = "@move";
        public const string dead = "@dead";

        public const string idle = "@wait";

        public const string feedback = "@feedback";

        protected void Initialize(EntityId eId, string name, int tagLayer)
        {
            m_entityId = eId;
            // The root is created only on the first call, so later calls just rename and re-layer
            // the existing root.
            if (!root)
            {
                m_root = new GameObject();
                m_transform = root.transform;
            }

            root.name = string.IsNullOrEmpty(name) ? "object" : name;
            m_root.transform.SetLayerRecursively(tagLayer);
        }

        public virtual void UnInitialize()
        {
            // Detach runs while root still exists, because it searches root for effects to
            // destroy.
            Detach();
            if (root)
            {
                UnityHelper.DestroyGameObjectNoUnInit(root);
                m_root = null;
            }

            coroutineHelper.StopAll();
        }

        /// <summary>
        /// Shared by all instances: LoadClips clears and refills clips on every call, so its result
        /// is valid only until the next call. tmpfxes is a reused buffer for Detach.
        /// </summary>
        protected static List<AnimationClip> clips = new List<AnimationClip>();
        protected static List<FXControl> tmpfxes = new List<FXControl>();

        protected void CreateObj(int resId, float scale = 0.0f)
        {
            CreateObj(resId, scale, CSingleton<tab.objRes>.Instance.Find(resId).gfly);
        }

        protected void CreateObj(int resId, float scale, GroundFly gfly, params int[] weaponIds)
        {
            Detach();
            cfg.objRes objRes = CSingleton<tab.objRes>.Instance.Find(resId);
            string res = string.Empty;
            switch (objRes.type)
            {
                case cfg.objRes.ResType.Hero: res = GamePath.asset.pet.path + objRes.name.ToLower(); break;
                case cfg.objRes.ResType.Monster: res = GamePath.asset.monster.path + objRes.name.ToLower(); break;
                // Ids below 80 take the asset name from des, all others from name.
                case cfg.objRes.ResType.Alphabet: res = GamePath.GetQuestion(resId < 80 ? objRes.des : objRes.name); break;
            }
            m_obj = GameObjPool.Instance.CreateObjSync(res, objRes.name, true);
            m_obj.transform.Show(transform);
            m_obj.transform.localPosition = new Vector3(0, gfly == GroundFly.Ground ? 0f : YFly, 0);
            // A positive scale wins; the default 0 falls back to the configured scale. For
            // example, scale 2 doubles the model, while scale 0 with a configured 1.5 gives 1.5.
            m_obj.transform.localScale = Vector3.one * (scale > 0 ? scale : (float)(FEFixed)objRes.scale);

            m_skinAnim.Initialize(m_obj.transform, LoadClips(res, objRes.name, objRes.anims), AnimationCullingType.BasedOnRenderers);
            m_skinAnim.Stop();

            // Idle runs only after the clips are loaded, since Display looks up the clip's wrap
            // mode in m_skinAnim.
            Idle();
            // Socket is a struct, so Init is called on the field itself to fill it in place.
            m_socket.Init(m_obj);

            weapon.Initialize(weaponIds, m_obj.transform);

            OnInitGo();

            _PoolMarker marker = m_obj.GetComponent<_PoolMarker>();

            // The material snapshot is kept on the pooled instance's marker. A new instance
            // captures its materials once, and a reused one has them restored in case a previous
            // owner replaced them.
            m_define = marker.__userDefineData as UserDefineData;
            if (m_define == null)
            {
                m_define = new UserDefineData(m_obj);
                marker.__userDefineData = m_define;
            }
            else
            {
                m_define.RestoreAllMaterial();
            }
        }

        public void Detach()
        {
            OnUnInitGo();
            weapon.UnInitialize();

            if (root)
            {
                List<FXControl> fxes = tmpfxes;
                fxes.Clear();
                // Inactive children are included, so hidden effects under the root are destroyed
                // too.
                root.GetComponentsInChildren(true, fxes);
                for (int i = 0; i < fxes.Count; i++)
                {
                    FXControl.Destroy(fxes[i]);
                }
            }

            m_skinAnim.UnInitialize();
            if (m_obj)
            {
                GameObjPool.Instance.DestroyObj(m_obj);
                m_obj = null;
            }
        }

        protected void ReplaceAllMaterial(Material material)
        {
            m_define.ReplaceAllMaterial(material);
            weapon.ReplaceAllMaterial(material);
        }

        protected void RestoreAllMaterial()
        {
            m_define.RestoreAllMaterial();
            weapon.RestoreAllMaterial();
        }

        protected List<AnimationClip> LoadClips(string ab, string prefix, string[] anims)
        {
            clips.Clear();
            for (int i = 0; i < anims.Length; i++)
            {
                // Each clip is loaded as prefix plus name and renamed to the bare name: prefix
                // "orc" with "@move" loads "orc@move" and names it "@move". Missing clips are
                // skipped.
                AnimationClip clip = GameObjPool.Inst().LoadAnim(ab, prefix + anims[i]);
                if (clip != null)
                {
                    clip.name = anims[i];
                    clip.legacy = true;
                    clips.Add(clip);
                }
            }
            return clips;
        }

        public void Idle()
        {
            Display(idle);
        }

        public float Display(string anim, float speed = 1f)
        {
            UnityEngine.WrapMode wrapMode = m_skinAnim.GetAnimationWrapMode(anim);
            // Looping and ping-pong clips keep playing; any other wrap mode plays once and then
            // continues with the idle clip.
            if (wrapMode == UnityEngine.WrapMode.Loop || wrapMode == UnityEngine.WrapMode.PingPong)
            {
                return m_skinAnim.Play(anim, speed);
            }
            return m_skinAnim.FinishWith(anim, idle, speed);
        }
    }
}
