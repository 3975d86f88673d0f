/*
 * Holds a copy of a unit's model, with its camp, position and rotation, that is shown while no
 * viewer sees its spot and hidden once one does. GodObj drives it through SetView. A copy marked
 * destroyed removes itself from the targets and uninitializes the next time it comes into view.
 */
using UnityEngine;
using garderel.simulate;

namespace garderel
{
    public class FOWSaveObj : IGameObj, IFOWViewObj
    {
        public bool destroyed { get { return m_destroyed; } }
        public Camp __camp { get { return m_camp; } }
        public Vector3 position { get { return transform.position; } }

        int m_resId;
        Camp m_camp;
        bool m_destroyed;
        ViewState m_view;

        protected override void OnInitGo()
        {
        }
        protected override void OnUnInitGo()
        {
        }

        public void Initialize(IAttackObj parent, int resId)
        {
            Initialize(new EntityId(), string.Empty, 8);
            m_camp = parent.__camp;
            // The model is built and placed only when the resource id changes; reusing the same id
            // keeps the existing placement.
            if (m_resId != resId)
            {
                CreateObj(m_resId = resId, 0f);
                transform.position = parent.transform.position;
                transform.rotation = parent.transform.rotation;
            }
        }
        public override void UnInitialize()
        {
            // Clears the destroyed flag so that a later Initialize starts undestroyed.
            m_destroyed = false;
            base.UnInitialize();
        }

        public void SetDestroyed()
        {
            m_destroyed = true;
            // Removal happens only inside view; outside view the flag waits until SetView moves
            // the object inside.
            if (m_view == ViewState.InsideView)
            {
                FightSceneManager.God().RmvTarget(this);
                UnInitialize();
            }
        }

        public ViewState GetView()
        {
            return m_view;
        }

        public void SetView(ViewState view)
        {
            if (m_view == view)
            {
                return;
            }

            m_view = view;
            switch (m_view)
            {
                case ViewState.InsideView:
                    if (!m_destroyed)
                    {
                        transform.gameObject.SetActive(false);
                    }
                    else
                    {
                        SetDestroyed();
                    }
                    break;
                case ViewState.OutsideView:
                    transform.gameObject.SetActive(true);
                    break;
                default:
                    break;
            }
        }
    }
}
