/*
 * Turns a target about its up axis as the user drags horizontally, scaled by screen DPI.
 */
using UnityEngine;
using UnityEngine.EventSystems;
namespace GamePlay.HelixJump.Scripts
{
    public class TouchRotate : MonoBehaviour, IDragHandler
    {
        [SerializeField]
        private Transform _obj;


        [SerializeField]
        private float _factor = 1;
        public void OnDrag(PointerEventData eventData)
        {
            if (_obj == null)
            {
                return;
            }
            // Dividing by dpi makes the turn depend on physical distance. At factor 1, a one-inch
            // drag to the right turns the target by -1 degree.
            _obj.Rotate(Vector3.up, - eventData.delta.x / Screen.dpi * _factor);
        }
    }
}
