/*
 * Recolours a UI Text on hover: Awake caches the Text that RequireComponent guarantees, pointer
 * enter sets HoverColor and pointer exit sets NormalColor.
 */
namespace ExitGames.UtilityScripts
{
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    [RequireComponent(typeof(Text))]
    public class TextButtonTransition : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private Text _text;

        /// <summary>
        /// Applied only on pointer exit; until the first hover, the Text keeps its own colour.
        /// </summary>
        public Color NormalColor = Color.white;

        public Color HoverColor = Color.black;

        public void Awake()
        {
            this._text = GetComponent<Text>();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            this._text.color = this.HoverColor;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            this._text.color = this.NormalColor;
        }
    }
}
