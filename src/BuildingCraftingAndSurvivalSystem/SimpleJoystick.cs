using UnityEngine;
using UnityEngine.EventSystems;

namespace BuildingCraftingAndSurvivalSystem
{
    /// <summary>
    /// On-screen stick for Mobile play: the values are how far the pointer is from the stick's
    /// centre, in stick radii, clamped to the unit circle.
    /// </summary>
    public class SimpleJoystick : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
    {
        public static SimpleJoystick Instance;

        [Header("Stick")]
        public float Radius = 100f; // screen pixels from the centre to full tilt

        public float HorizontalValue { get; private set; }
        public float VerticalValue { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            OnDrag(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            Vector2 centre = transform.position;
            Vector2 v = Vector2.ClampMagnitude((eventData.position - centre) / Radius, 1f);
            HorizontalValue = v.x;
            VerticalValue = v.y;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            HorizontalValue = 0f;
            VerticalValue = 0f;
        }

        // A stick hidden while held must not keep the player walking.
        private void OnDisable()
        {
            HorizontalValue = 0f;
            VerticalValue = 0f;
        }
    }
}
