/*
 * Keeps a pressed button from dragging its scrolling list: Start finds the nearest ScrollRect on
 * this object or a parent, pointer down stops and disables it, and pointer up enables it again.
 */
namespace ExitGames.UtilityScripts
{
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class ButtonInsideScrollList : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        private ScrollRect scrollRect;

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            if (this.scrollRect != null)
            {
                this.scrollRect.StopMovement();
                this.scrollRect.enabled = false;
            }
        }

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            // Does nothing when no ScrollRect was found, or when it is already enabled.
            if (this.scrollRect != null && !this.scrollRect.enabled)
            {
                this.scrollRect.enabled = true;
            }
        }

        private void Start()
        {
            this.scrollRect = this.GetComponentInParent<ScrollRect>();
        }
    }
}
