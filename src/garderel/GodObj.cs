/*
 * Tracks the local camp's viewer units and the enemy objects they may see, and decides each
 * target's view state on a timer. EnableFOW sets up the fog effect for the map size with any
 * queued forced areas, then schedules Update with an interval of 500. WakeView marks each target
 * inside view if any viewer can see it. Bind must come before EnableFOW, which reads the room map
 * size.
 */
using System.Collections.Generic;
using UnityEngine;

namespace garderel
{
    public class GodObj
    {
        IFEPlayer m_me;
        public List<DriveAIObj> peoples = new List<DriveAIObj>();
        public List<IFOWViewObj> targets = new List<IFOWViewObj>();
        public List<fow.FOWFieldData> forceRefresh = new List<fow.FOWFieldData>();

        public void Initialize()
        {
        }
        public void UnInitialize()
        {
            peoples.Clear();
            // Walked backwards because each target's UnInitialize can remove it from this list.
            for (int i = targets.Count - 1; i >= 0; --i)
            {
                targets[i].UnInitialize();
            }
            targets.Clear();
            forceRefresh.Clear();
        }

        public void Bind(IFEPlayer me)
        {
            this.m_me = me;
        }

        public void EnableFOW()
        {
            fow.FogOfWarEffect effect = CameraControl.Inst().GetScript<fow.FogOfWarEffect>();
            effect.enabled = true;
            effect.Intialize(m_me.room.smap.size.x, m_me.room.smap.size.y);
            effect.ForceRefresh(forceRefresh);
            Util.TimerManager.Inst().Add(Update, 500);
        }
        public void DisableFOW()
        {
            CameraControl.Inst().TriggerPostEffect<fow.FogOfWarEffect>(false);
            Util.TimerManager.Inst().Remove(Update);
        }

        public void ForceView(fow.FOWFieldData data)
        {
            // Queued areas are passed to the fog effect when EnableFOW runs.
            forceRefresh.Add(data);
        }

        public void AddTarget(IFOWViewObj target)
        {
            this.targets.Add(target);
        }
        public void RmvTarget(IFOWViewObj target)
        {
            this.targets.Remove(target);
        }

        public void AddPeople(DriveAIObj people)
        {
            this.peoples.Add(people);
            fow.FogOfWarEffect.Instance.Registe(people);
        }
        public void RmvPeople(DriveAIObj people)
        {
            this.peoples.Remove(people);
            fow.FogOfWarEffect.Instance.UnRegiste(people);
        }
        public void Update()
        {
            WakeView();
        }

        public void WakeView()
        {
            for (int i = 0; i < targets.Count; ++i)
            {
                ViewState view = CheckView(targets[i]);
                targets[i].SetView(view);
            }
        }

        public ViewState CheckView(IFOWViewObj target)
        {
            // One viewer in range is enough; with no viewers, every target is outside view.
            var findOne = peoples.Exists(it => { return it.InView(target); });
            return findOne ? ViewState.InsideView : ViewState.OutsideView;
        }
    }
}
