/*
 * Scrolls a RawImage texture by setting its UV rect offset each frame from two curves evaluated at
 * Time.time, and leaves the rect size unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

namespace garderel.ui
{
    [RequireComponent(typeof(RawImage))]
    public class RawImageUVAnim : MonoBehaviour
    {
        public RawImage background;
        public AnimationCurve curveX;
        public AnimationCurve curveY;

        void Awake()
        {
            if (background == null)
            {
                // Falls back to the RawImage that this object is required to have.
                background = GetComponent<RawImage>();
            }
        }

        // Update is called once per frame
        void Update()
        {
            var rect = background.uvRect;
            // A null curve leaves that axis at its current value.
            if (curveX != null)
            {
                rect.x = curveX.Evaluate(Time.time);
            }
            if (curveY != null)
            {
                rect.y = curveY.Evaluate(Time.time);
            }
            background.uvRect = rect;
        }
    }
}
