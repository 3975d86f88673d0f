/*
 * Reads a frame's display flags from the FrameParam on the same GameObject at Awake, and makes
 * sure a GraphicRaycaster is there so the frame's UI graphics can be hit by pointer raycasts.
 */
namespace garderel.LSharpScript
{
    using UnityEngine;
    using UnityEngine.UI;

    public class LSharpFrame : LSharpAPI, IGuiFrame
    {
        FrameParam fp;
        public GraphicRaycaster raycaster { get; private set; }
        /// <summary>
        /// Each flag uses Unity's object-to-bool test, so a missing or destroyed FrameParam gives
        /// false, or DisplayAnim.None, instead of throwing.
        /// </summary>
        public bool TransparentMessage { get { return fp? fp.transparentMessage : false; } }
        public bool Fullscreen { get { return fp? fp.fullscreen : false; } }
        public bool AutoRelease { get { return fp? fp.autoRelease : false; } }
        public bool FirstLevelFrame { get { return fp? fp.firstLevelFrame : false; } }
        public bool TopMost { get { return fp? fp.topMost : false; } }
        public FrameParam.DisplayAnim displayAnim { get { return fp? fp.displayAnim : FrameParam.DisplayAnim.None; } }
        public bool hideAnimEnable { get { return fp? fp.hideAnimEnable : false; } }

        protected void Awake()
        {
            fp = GetComponent<FrameParam>();
            // Only this GameObject is searched, so a raycaster on a parent or child is not reused
            // and one is added here.
            raycaster = transform.GetComponent<GraphicRaycaster>();
            if (!raycaster)
                raycaster = transform.gameObject.AddComponent<GraphicRaycaster>();
        }
    }
}
