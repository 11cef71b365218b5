/*
 * Sets the camera's field of view to 70 on screens taller than 16:9; for example, 2436 by 1125
 * gives about 2.17, above 1.78.
 */
using UnityEngine;

namespace GamePlay.HelixJump.Scripts
{
    [RequireComponent(typeof(Camera))]
    public class CameraFit :MonoBehaviour
    {
        private void Awake()
        {
            var cam = GetComponent<Camera>();
            var rate = Screen.height * 1f / Screen.width;
            if (rate > 16f / 9f)
            {
                cam.fieldOfView = 70;
            }
        }
    }
}
