/*
 * Plays a scripted tutorial by moving a pointer image and sending fake pointer events. Awake
 * starts one coroutine per configured step. All steps run concurrently, so each step's
 * pointerDownTime delay sets its place in the order. A step moves the pointer to its target over
 * one second. It then sends either a click or a begin-drag, drag and end-drag sequence to the
 * target's first child Image. Any touch sends end-drag to dragging steps, stops every coroutine
 * and hides the pointer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using CurlysWeather.Tweener;

namespace CurlysWeather
{
    public class TutorialStarter : MonoBehaviour
    {
        [SerializeField] private Image pointerImage;
        [SerializeField] private PointerEventData[] eventDataList;

        private void Awake()
        {
            foreach (var eventData in eventDataList)
            {
                StartCoroutine(eventData.StartPointerEvent(pointerImage));
            }
        }

        private void Update()
        {
            // Any touch while an EventSystem exists ends the whole tutorial, not just the current
            // step.
            if (InputManager.IsTouchDown() && (EventSystem.current != null))
            {
                foreach (var eventData in eventDataList)
                {
                    eventData.Cancel();
                }

                // StopAllCoroutines also stops the nested move and drag routines, since they run
                // inside the step coroutines.
                StopAllCoroutines();
                pointerImage.gameObject.SetActive(false);
            }
        }

        [Serializable]
        private class PointerEventData
        {
            [SerializeField] [ConditionalHide("findObjectByName", true)] private string objectName = string.Empty;
            [SerializeField] private GameObject obj;
            [SerializeField] private bool findObjectByName;
            [SerializeField] private float pointerDownTime;
            [SerializeField] [ConditionalHide("isDragging", true)] private float draggingTime;
            [SerializeField] [ConditionalHide("isDragging", true)] private Transform dropPosition;
            [SerializeField] [Header("Is Dragging or Click")] private bool isDragging = true;

            public float FinishTime
            {
                // For example, pointerDownTime 2 and draggingTime 1.5 give 3.5 for a drag step,
                // and 2 for a click step.
                get { return isDragging ? pointerDownTime + draggingTime : pointerDownTime; }
            }

            public IEnumerator StartPointerEvent(Image pointerImage)
            {
                yield return new WaitForSeconds(pointerDownTime);

                if (pointerImage == null)
                {
                    LogManager.LogError("pointerImage is null.");
                    yield break;
                }

                // Name lookup happens only when no object was assigned, and its result is kept in
                // obj for later runs and for Cancel.
                if ((obj == null) && findObjectByName)
                {
                    obj = GameObject.Find(objectName);

                    if (isDragging && obj != null)
                    {
                        // For drag steps, the found object is narrowed to the object of the first
                        // MonoBehaviour that handles drags.
                        obj = FindChildObjectWithInterface<IDragHandler>(obj);
                    }

                    if (obj == null)
                    {
                        LogManager.LogError("Obj is null.");
                        yield break;
                    }
                }

                yield return MovePointer(pointerImage.gameObject, obj.transform.position, 1f);

                Image childImage = obj.GetComponentInChildren<Image>();
                GameObject imageChildObject = childImage != null ? childImage.gameObject : null;

                // A target with no Image in itself or its children is skipped without an error.
                if (imageChildObject == null)
                {
                    yield break;
                }

                if (isDragging)
                {
                    if (dropPosition == null)
                    {
                        LogManager.LogError("DropPosition is null.");
                        yield break;
                    }
                    yield return DragAndDropObject(imageChildObject, dropPosition.position, pointerImage);
                }
                else
                {
                    // A click step fires only pointerClick, with fresh event data at the default
                    // position.
                    ExecuteEvents.Execute(imageChildObject, new UnityEngine.EventSystems.PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
                }
            }

            private GameObject FindChildObjectWithInterface<T>(GameObject obj) where T : class
            {
                // GetComponentsInChildren includes obj itself, so obj's own handlers are checked
                // first. If no component implements T, obj itself is returned.
                foreach (var grandChild in obj.GetComponentsInChildren<MonoBehaviour>())
                {
                    if (grandChild is T)
                    {
                        return grandChild.gameObject;
                    }
                }

                return obj;
            }

            private IEnumerator MovePointer(GameObject pointer, Vector3 destination, float time)
            {
                iTween.MoveTo(pointer, destination, time);
                // The wait matches the tween length, so the caller resumes once the pointer has
                // arrived.
                yield return new WaitForSeconds(time);
            }

            private IEnumerator DragAndDropObject(GameObject obj, Vector2 dropPosition, Image pointerImage)
            {
                var eventData = new UnityEngine.EventSystems.PointerEventData(EventSystem.current);
                // The drag starts at the target's transform position.
                eventData.position = obj.transform.position;

                ExecuteEvents.Execute(obj, eventData, ExecuteEvents.beginDragHandler);

                // Sort to last to show front
                pointerImage.transform.SetAsLastSibling();

                float delta = 0f;
                Vector2 dragPosition = eventData.position;

                // Lerp clamps t, so the final pass may overshoot time but still lands on
                // dropPosition. With draggingTime 2, after about 1 second the position is halfway.
                // With draggingTime 0, the first division gives infinity and it jumps straight to
                // the drop point.
                while (delta <= draggingTime)
                {
                    yield return null;

                    delta += Time.deltaTime;
                    eventData.position = Vector2.Lerp(dragPosition, dropPosition, delta / draggingTime);
                    pointerImage.transform.position = eventData.position;
                    ExecuteEvents.Execute(obj, eventData, ExecuteEvents.dragHandler);
                }

                yield return null;

                // The position is set exactly to the drop point so end-drag reports it even if no
                // frame hit t=1 exactly.
                eventData.position = dropPosition;

                ExecuteEvents.Execute(obj, eventData, ExecuteEvents.endDragHandler);
            }

            public void Cancel()
            {
                if (isDragging)
                {
                    // End-drag goes to obj with fresh event data at the default position, not to
                    // the Image child used during the drag.
                    ExecuteEvents.Execute(obj, new UnityEngine.EventSystems.PointerEventData(EventSystem.current), ExecuteEvents.endDragHandler);
                }
            }
        }
    }
}
