/*
 * A display-only model for showing units outside combat: it loads a model by resource id, loops
 * idle and "show" animations, snaps itself to the ground, and walks or turns through coroutines.
 * Movement and turning use unscaled time, so they keep running while the game's time scale is
 * paused or slowed.
 */
using System.Collections;
using garderel.cfg;
using garderel.vellabex;
using UnityEngine;
using Util;
using garderel.simulate;

namespace garderel
{
    public class DisplayObj : IGameObj
    {
        protected override void OnInitGo()
        {
        }
        protected override void OnUnInitGo()
        {
        }

        public void Initialize()
        {
            this.Initialize(EntityId.Empty, string.Empty, 5);
        }

        public void Change(ProtoSoldier soldier)
        {
            // The soldier's config entry is looked up by its id, and the soldier's skin index
            // selects which skin resource to load.
            garderel.cfg.obj obj = CSingleton<garderel.tab.obj>.Instance.Find(soldier.mId);
            this.Change(new EntityId(Obj3DType.Unknown, soldier.mId), obj.skinIds[soldier.skinIdx], 1f);
        }

        public void Change(int resId, float scale = 1f)
        {
            this.Change(new EntityId(), resId, scale);
        }

        public void Change(int resId, GroundFly gfly, float scale = 1f)
        {
            // This overload does not set m_entityId, so whatever id was set before is kept.
            this.CreateObj(resId, scale, gfly);
        }

        public void Change(EntityId eId, int resId, float scale = 1f)
        {
            this.m_entityId = eId;
            this.CreateObj(resId, scale);
        }

        public void IdleShow()
        {
            // All running coroutines are stopped first, so repeated calls never leave two display
            // loops running.
            coroutineHelper.StopAll();
            coroutineHelper.StartCoroutineImmediate(DisplayMe());
        }

        public void Gray(bool flag)
        {
        }

        IEnumerator DisplayMe()
        {
            Idle();
            while (true)
            {
                // Waits a random 6 to 12 seconds between each "show" animation.
                yield return WaitSeconds.Delay(Framework.rand.Range(6, 12));
                this.Display(show);
                float cross = 0.2f;
                // The wait ends 0.2 s before the show clip finishes, so the crossfade back to idle
                // overlaps the clip's last 0.2 s.
                yield return WaitSeconds.Delay(m_skinAnim.GetAnimationLength(show) - cross);
                m_skinAnim.CrossFade(idle, cross);
            }
        }

        public void SetPosition(Vector3 to)
        {
            transform.position = to;
            RaycastHit ht;
            Vector3 sp = transform.position;
            // The ray starts at height 5 and travels 10 units down, so it finds ground only
            // between y = 5 and y = -5 and only on layer 9 (mask 1 << 9). If nothing is hit, the
            // given position is kept.
            sp.y = 5;
            if (Physics.Raycast(new Ray(sp, Vector3.down), out ht, 10, 1 << 9))
            {
                transform.position = ht.point;
            }
        }

        public void FinishWith(string before, string after, float speed = 1f)
        {
            if (before.StartsWith("@"))
            {
                // A single leading "@" is removed before the name is passed to the animator.
                before = before.Remove(0, 1);
            }
            m_skinAnim.FinishWith(before, after);
        }

        public void Attach(string socket, GameObject obj)
        {
            Transform so = transform.Find("model/" + socket);
            if (!so)
            {
                // If the model has no child at "model/<socket>", the object is attached to the
                // root transform.
                so = transform;
            }
            obj.transform.Show(so);
        }

        public IEnumerator Goto(Vector3 to, float speed, string move, string idle)
        {
            Display(move);
            Vector3 from = transform.position;
            Vector3 flatDist = to - from;
            flatDist.y = 0;
            // The time counts only horizontal distance, so height differences add no time. For
            // example, 10 units at speed 5 takes 2 s.
            float time = flatDist.magnitude / speed;

            Vector3 current = transform.position;
            transform.LookAt(to);
            float usedTime = 0;
            while (true)
            {
                usedTime += Time.unscaledDeltaTime;
                if (usedTime > time)
                {
                    // Once time runs out, the position snaps exactly onto the target and the idle
                    // animation starts.
                    transform.position = to;
                    Display(idle);
                    break;
                }
                transform.position = Vector3.Lerp(current, to, usedTime / time);
                yield return null;
            }
        }

        public IEnumerator Rotate(Vector3 to)
        {
            Vector3 forward = transform.forward;
            forward.y = 0;
            to.y = 0;

            float angle = Vector3.Angle(forward, to);
            // Turning runs at 360 degrees per second, so a 90 degree turn takes 0.25 s. Both
            // vectors were flattened to the horizontal plane first.
            float time = angle / 360.0f;

            float usedTime = 0;
            while (true)
            {
                usedTime += Time.unscaledDeltaTime;
                if (usedTime > time)
                {
                    transform.forward = to;
                    break;
                }
                transform.forward = Vector3.Lerp(forward, to, usedTime / time);
                yield return null;
            }
        }
    }
}
