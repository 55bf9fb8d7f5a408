/*
 * Each LateUpdate projects the two marker transforms through the source camera into normalized
 * screen coordinates, then fits this camera's viewport rect and orthographic size to them.
 */
using UnityEngine;

/// <summary>
/// Attaching this script to a camera makes it behave as if its viewport rectangle is set to the specified transform's bounds.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
    public Camera sourceCamera;
    public Transform topLeft;
    public Transform bottomRight;
    public float fullSize = 1f;

    Camera mCam;

    void Start()
    {
        mCam = GetComponent<Camera>();
        if (sourceCamera == null) sourceCamera = Camera.main;
    }

    void LateUpdate()
    {
        if (topLeft != null && bottomRight != null)
        {
            Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
            Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);

            // Dividing by screen size gives 0..1 viewport units; e.g. tl.x of 200 on an
            // 800-pixel-wide screen gives a left edge of 0.25.
            var lp = tl.x / Screen.width;
            var bp = br.y / Screen.height;
            var rp = br.x / Screen.width;
            var tp = tl.y / Screen.height;

            var r = new Rect(lp, bp, rp - lp, tp - bp);
            // Orthographic size scales with the rect height, so a full-height rect keeps fullSize.
            var c = fullSize * r.height;
            if (r != mCam.rect) mCam.rect = r;

            if (mCam.orthographicSize != c)
            {
                mCam.orthographicSize = c;
            }
        }
    }
}
