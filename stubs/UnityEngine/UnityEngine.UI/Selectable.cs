// Stand-in for Unity's Selectable: a UI control that can be interactable and selected, and that finds its
// neighbours among the enabled Selectables by their positions. State transitions are not drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public enum Transition
        {
            None = 0,
            ColorTint = 1,
            SpriteSwap = 2,
            Animation = 3
        }

        public static List<Selectable> allSelectables { get; } = new List<Selectable>();

        public Navigation navigation { get; set; } = Navigation.defaultNavigation;
        public Transition transition { get; set; } = Transition.ColorTint;
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
        public SpriteState spriteState { get; set; }
        public AnimationTriggers animationTriggers { get; set; } = new AnimationTriggers();
        public Graphic targetGraphic { get; set; }
        public bool interactable { get; set; } = true;
        public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }
        public Animator animator { get { return GetComponent<Animator>(); } }

        protected override void OnEnable()
        {
            base.OnEnable();
            allSelectables.Add(this);
        }

        protected override void OnDisable()
        {
            allSelectables.Remove(this);
            base.OnDisable();
        }

        /// <summary>
        /// Unlike Unity, which also requires every parent CanvasGroup to allow interaction, this
        /// stub returns the interactable flag alone.
        /// </summary>
        public virtual bool IsInteractable() { return interactable; }

        public virtual void Select()
        {
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public Selectable FindSelectable(Vector3 dir)
        {
            dir = dir.normalized;
            // Unlike Unity, which measures from the point on this control's rect edge in dir to
            // each other control's rect centre, this stub uses both transform positions.
            Vector3 from = transform.position;
            Selectable best = null;
            float bestScore = float.NegativeInfinity;
            foreach (Selectable other in allSelectables)
            {
                if (other == this || !other.IsInteractable() || other.navigation.mode == Navigation.Mode.None) continue;
                Vector3 toOther = other.transform.position - from;
                float along = Vector3.Dot(dir, toOther);
                if (along <= 0f) continue;
                float score = along / toOther.sqrMagnitude;
                if (score > bestScore) { bestScore = score; best = other; }
            }
            return best;
        }

        Selectable FindOn(Navigation.Mode axis, Selectable explicitTarget, Vector3 dir)
        {
            if (navigation.mode == Navigation.Mode.Explicit) return explicitTarget;
            return (navigation.mode & axis) != 0 ? FindSelectable(transform.rotation * dir) : null;
        }

        public virtual Selectable FindSelectableOnLeft() { return FindOn(Navigation.Mode.Horizontal, navigation.selectOnLeft, Vector3.left); }
        public virtual Selectable FindSelectableOnRight() { return FindOn(Navigation.Mode.Horizontal, navigation.selectOnRight, Vector3.right); }
        public virtual Selectable FindSelectableOnUp() { return FindOn(Navigation.Mode.Vertical, navigation.selectOnUp, Vector3.up); }
        public virtual Selectable FindSelectableOnDown() { return FindOn(Navigation.Mode.Vertical, navigation.selectOnDown, Vector3.down); }
    }
}
