/*
 * Builds a two-pair match game. Start instantiates two targets and two pieces at fixed local
 * positions, links each piece to its target and to this manager, gives each pair a shared frame
 * colour, then hides the loading screen. Pieces report matches through Answer; when enough answers
 * arrive, a coroutine plays the obj animation and reports completion to ContentApplication. Awake
 * clears the loading flag, and RemoveLoadingScreen sets it again.
 */
using System.Collections;
using System.Collections.Generic;
using LibraryContent;
using UnityEngine;

namespace Match {

    public class MatchGameManager : MonoBehaviour
    {

        [SerializeField] private GameObject targets, pieces, obj;
        [SerializeField] private Transform targetPerant, piecePerant;

        private MatchTarget[] target;
        private MatchPiece[] piece;
        private int count, answerCount;

        private void Awake()
        {
            ContentApplication.IsContentFinishedLoading = false;
        }

        // Use this for initialization
        void Start()
        {
            answerCount = 0;
            // count sets both array sizes and the number of answers needed to finish.
            count = 2;
            target = new MatchTarget[count];
            piece = new MatchPiece[count];
            
            target[0] = Instantiate(targets, targetPerant).GetComponent<MatchTarget>();
            target[0].transform.localPosition = new Vector3(8f, 43f, -50f);
            target[1] = Instantiate(targets, targetPerant).GetComponent<MatchTarget>();
            target[1].transform.localPosition = new Vector3(141f, -143f, -50f);

            piece[0] = Instantiate(pieces, piecePerant).GetComponent<MatchPiece>();
            piece[0].SetManager = this;
            piece[0].transform.localPosition = new Vector3(701f, -237f, -160f);
            piece[1] = Instantiate(pieces, piecePerant).GetComponent<MatchPiece>();
            piece[1].SetManager = this;
            piece[1].transform.localPosition = new Vector3(701f, 137f, -160f);
            
            // Pieces and targets pair by index: piece i belongs to target i.
            piece[0].SetTarget = target[0];
            piece[1].SetTarget = target[1];

            // Each pair gets the same colour on the piece frame and the target frame.
            Color frameColor = new Color(0.9254f, 0.4862f, 0.1882f);            
            piece[0].SetFrameColor = frameColor;
            target[0].SetFrameColor = frameColor;
            
            frameColor = new Color(0.4352f, 0.6745f, 0.2745f);
            piece[1].SetFrameColor = frameColor;
            target[1].SetFrameColor = frameColor;

            RemoveLoadingScreen();
        }
        public void Answer()
        {
            answerCount++;
            // Because this uses ==, the coroutine starts only on the answer that makes the totals
            // equal.
            if (answerCount == count)
            {
                StartCoroutine(ObjectAnimation("Object"));
            }
        }

        public IEnumerator ObjectAnimation(string name)
        {
            Animation ani = obj.GetComponent<Animation>();
            yield return new WaitForSeconds(0.3f);
            ani.Play();
            // After the 0.3 s delay and playback, it waits for the length of the clip called name,
            // "Object" here, plus 1.5 s.
            yield return new WaitForSeconds(ani[name].length + 1.5f);
            
            ContentApplication.ReportFinished();
            yield return null;
        }

        private void RemoveLoadingScreen()
        {
            // Finds the loading object by its instantiated name and hides its first child. The
            // loading flag below is set true even if nothing was found.
            GameObject go = GameObject.Find("WaitUntilLoaded(Clone)");
            if (go != null)
            {
                Transform loading = go.transform.GetChild(0);
                if (loading != null)
                {
                    loading.gameObject.SetActive(false);
                }
            }
            ContentApplication.IsContentFinishedLoading = true;
        }
    }
}
