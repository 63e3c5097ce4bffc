/*
 * Drives one drag-and-drop piece in a matching game, whose RawImage shows a live render of its own
 * target's camera. Dragging lifts the piece to z -140 and plays the target's TargetSize animation.
 * Release sets step 1, and Update then eases the piece toward the target if they overlap, or back
 * to its start otherwise. Reaching the target sets step 2, which blocks dragging; after 0.3 s the
 * manager's Answer is called and both the piece and the target are destroyed. SetTarget must be
 * called before Start, which reads the target's camera.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Match
{
    public class MatchPiece : MonoBehaviour
    {
        
        /// <summary>
        /// Each frame closes 8% of the remaining distance; snapping happens within 0.1 units.
        /// </summary>
        const float ANIMATIONSPEED = 0.08f;
        [SerializeField] private Image frame;

        private MatchTarget target;
        private MatchGameManager GameManager;
        private RenderTexture renderTexture;
        private RawImage image;
        private Camera cam;

        /// <summary>
        /// step: 0 held or idle, 1 easing after release, 2 matched and finishing.
        /// </summary>
        private int step;
        private bool goal, isDrag;
        private Vector3 startPos = Vector3.zero, goalPos = Vector3.zero;
        
        public Color SetFrameColor {
            set { this.frame.color = value; } 
        }
        public MatchPiece Piece { get { return this; } }
        public MatchTarget SetTarget {
            set { this.target = value; }
        }
        public MatchGameManager SetManager {
            set { this.GameManager = value; }
        }
        
        // Use this for initialization
        void Start()
        {
            // The target camera renders into this 256×256 texture, which becomes the piece's
            // picture.
            renderTexture = new RenderTexture(256, 256, 16, RenderTextureFormat.ARGB32);
            renderTexture.Create();
            cam = target.GetCamera;
            cam.targetTexture = renderTexture;
            image = GetComponent<RawImage>();
            image.texture = renderTexture;
            step = 0;
            // The position at Start is where a missed drop returns to.
            startPos = this.transform.localPosition;
            goal = false;
        }

        private void OnTriggerExit(Collider other)
        {
            // Goal is cleared only in step 0, so leaving the target while easing does not cancel
            // the match.
            if (step == 0)
            {
                goal = false;
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            // Only the piece's own target sets goal. The goal keeps the piece's current z, so only
            // x and y change.
            if (step == 0 && target == other.GetComponent<MatchTarget>())
            {
                goal = true;
                Vector3 posCollision = transform.parent.transform.InverseTransformPoint(other.transform.position);
                goalPos = new Vector3(posCollision.x, posCollision.y, this.transform.localPosition.z);
            }

        } // 잠재 목표 지점으로 이동

        private void OnDestroy() {
        }

        private void OnMouseUp()
        {
            isDrag = false;
            target.StopAnimation("TargetSize");
            if (step == 0)
            {
                step = 1;
            }
        }
        private void OnMouseDrag()
        {
            // Dragging is allowed in steps 0 and 1, so a piece can be grabbed again mid-return;
            // step 2 locks it.
            if (step < 2)
            {
                if (!isDrag)
                {
                    isDrag = true;
                    target.StartAnimation("TargetSize");
                }
                step = 0;
                Vector3 mPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 100f);
                this.transform.position = Camera.main.ScreenToWorldPoint(mPos);
                // The piece is pushed to local z -140 to stay in front while dragged.
                this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, -140f);
            }
        }

        void Update()
        {
            if (step == 1)
            {

                if (goal)
                {
                    this.transform.localPosition += (goalPos - this.transform.localPosition) * ANIMATIONSPEED;

                    if (Vector3.Distance(this.transform.localPosition, goalPos) < 0.1f)
                    {
                        step = 2;
                        StartCoroutine(EndPiece());
                    }
                }
                else
                {
                    this.transform.localPosition += (startPos - this.transform.localPosition) * ANIMATIONSPEED;

                    if (Vector3.Distance(this.transform.localPosition, startPos) < 0.1f)
                    {
                        // Back at its start, the piece is idle again.
                        step = 0;
                    }
                }
            }
        }

        IEnumerator EndPiece()
        {
            // The pause lets the settled piece stay visible before the manager is notified and
            // both objects are removed.
            yield return new WaitForSeconds(0.3f);
            GameManager.Answer();
            Destroy(target.gameObject);
            Destroy(this.gameObject);
            yield return null;
        }
    } // 매칭게임 피스 오브젝트
}
