/*
 * Makes the target word a draggable object that is active only while the text manager's Step is 3:
 * while dragged, it follows the mouse on a plane 100 units from the main camera. Entering the
 * answer piece's trigger sets the return point to GolePos, and leaving the trigger resets it to
 * the home position. On release, GoBackWord eases the word to that point, and reports an answer
 * only if the word was over the target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Introduce
{
	public class IntroduceWord : MonoBehaviour
	{
		[SerializeField] private IntroduceText textManager;
		
		private Vector3 returnPos = new Vector3 (0, 276f, 0f);
		private Vector3 goalPos = Vector3.zero;

		private bool goal = false;
		private float lineAnimationOffset = 0f;
		private float elapsedTime = 0f;

		public Vector3 GolePos
		{
			get { return goalPos; }
			set { goalPos = value; }
		}

		private void OnTriggerExit2D(Collider2D collision) 
		{
			goal = false;
			// Home is (0, 276, 0), the same spot where IntroduceText.PositionObjects places the
			// word.
			returnPos.Set (0, 276f, 0f);
		}

		private void OnTriggerEnter2D(Collider2D collision)
		{
			goal = true;
			returnPos = goalPos;
		}

		private void OnMouseUp()
		{
			if (textManager.Step == 3)
			{
				StartCoroutine (GoBackWord ());
			}
		}

		private void OnMouseDrag()
		{
			if (textManager.Step == 3) 
			{
				Vector3 pos = new Vector3 (Input.mousePosition.x, Input.mousePosition.y, 100f);
				transform.position = Camera.main.ScreenToWorldPoint (pos);
			}
		}

		private void Tutorial()
		{
			Vector3 distance = goalPos - gameObject.transform.localPosition;

			float angle = Mathf.Atan2 (distance.y, distance.x) * Mathf.Rad2Deg;
		}

		private IEnumerator GoBackWord()
		{
			while (true)
			{
				// Each fixed step covers 15% of the remaining distance: 100 units becomes 85, then
				// 72.25. Once both x and y are within 1 unit, the word snaps to the point, and
				// textManager.Answer runs only if goal is still true.
				transform.localPosition += (returnPos - transform.localPosition) * 0.15f;

				if(Mathf.Abs((transform.localPosition - returnPos).x) < 1f)
				{
					if(Mathf.Abs((transform.localPosition - returnPos).y) < 1f)
					{
						transform.localPosition = returnPos;
						
						if (goal) {
							textManager.Answer (returnPos);
						}
						break;
					}
				}

				yield return new WaitForFixedUpdate ();
			}

			yield return 0;
		}
	}
}
