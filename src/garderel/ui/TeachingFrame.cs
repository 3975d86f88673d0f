/*
 * A GUI frame that hides itself through GuiManager when its Button is clicked, with the listener
 * added once on initialization.
 */
using Util;
using UnityEngine;
using UnityEngine.UI;

namespace garderel.ui
{
        public class TeachingFrame : GuiFrame
        {
            public override void OnInitialize()
            {
                base.OnInitialize();

                base.GetComponent<Button>().onClick.AddListener(delegate ()
                {
                    Singleton<GuiManager>.Inst().HideFrame(this);
                });
            }
        }
}
