/*
 * Input module that routes UI events for pages whose pointer coordinates are remapped by
 * BookPageRaycaster. Each frame it sends update, navigation and submit events to the selected
 * object, then handles touches, and falls back to the mouse only when no touches exist. For every
 * pointer whose current raycast came from a BookPageRaycaster, it replaces the screen position
 * with that raycaster's last mapped position and rebuilds the delta, so later press, move and drag
 * handling uses the mapped coordinates.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace WelveTro.UI
{
    [AddComponentMenu("SolvoVex/WelveTro/Book Input Module")]
    public class BookInputModule : StandaloneInputModule
    {
        public override void Process()
        {
            // Each navigation step runs only if the earlier one did not use the event; the submit
            // result is not folded into flag.
            bool flag = base.SendUpdateEventToSelectedObject();
            if (base.eventSystem.sendNavigationEvents)
            {
                if (!flag)
                {
                    flag |= base.SendMoveEventToSelectedObject();
                }
                if (!flag)
                {
                    base.SendSubmitEventToSelectedObject();
                }
            }
            if (!ProcessTouchEvents() && base.input.mousePresent)
            {
                base.ProcessMouseEvent();
            }
        }

        protected override MouseState GetMousePointerEventData(int id)
        {
            // The base call performs the raycast, which is when BookPageRaycaster records
            // lastPointerPosition, so the remap must come after it.
            MouseState state = base.GetMousePointerEventData(id);
            ButtonState left = state.GetButtonState(PointerEventData.InputButton.Left);
            ButtonState right = state.GetButtonState(PointerEventData.InputButton.Right);
            ButtonState middle = state.GetButtonState(PointerEventData.InputButton.Middle);
            
            ProcessPointerEvent(left.eventData.buttonData);
            ProcessPointerEvent(right.eventData.buttonData);
            ProcessPointerEvent(middle.eventData.buttonData);
            return state;
        }

        private bool ProcessTouchEvents()
        {
            for (int i = 0; i < base.input.touchCount; ++i)
            {
                Touch touch = base.input.GetTouch(i);
                // Indirect touches are skipped, yet they still count toward the return value,
                // which blocks mouse handling.
                if (touch.type != TouchType.Indirect)
                {
                    bool pressed;
                    bool released;
                    PointerEventData pointerData = base.GetTouchPointerEventData(touch, out pressed, out released);
                    ProcessPointerEvent(pointerData);
                    base.ProcessTouchPress(pointerData, pressed, released);
                    if (!released)
                    {
                        ProcessMove(pointerData);
                        ProcessDrag(pointerData);
                    }
                    else
                        RemovePointerData(pointerData);
                }
            }
            return base.input.touchCount > 0;
        }        

        private void ProcessPointerEvent(PointerEventData pointerData)
        {
            BookPageRaycaster raycaster = pointerData.pointerCurrentRaycast.module as BookPageRaycaster;
            if (raycaster != null)
            {
                // Delta is rebuilt from the previous unmapped position: position (100,50) with
                // delta (10,0) gives old (90,50), and a mapped (400,300) yields delta (310,250).
                Vector2 oldPosition = pointerData.position - pointerData.delta;
                Vector2 newPosition = raycaster.lastPointerPosition;
                pointerData.position = newPosition;
                pointerData.delta = (newPosition - oldPosition);
            }
        }
    }
}
