/*
 * A match-game target that holds its assigned piece and lets its frame colour be set. It plays or
 * stops named clips on its own Animation component, which Start caches.
 */
using LibraryContent;
using UnityEngine;
using UnityEngine.UI;

namespace Match
{
    public class MatchTarget : MonoBehaviour
    {
        [SerializeField] private Image frame;

        private MatchPiece piece;
        private Animation ani;

        public Camera GetCamera { get { return GetComponent<Camera>(); } }

        public MatchTarget Target { get { return this; } }
        public MatchPiece SetPiece { set { piece = value; } }
        public Color SetFrameColor { set { frame.color = value; } }
        // Use this for initialization
        void Start()
        {
            ani = GetComponent<Animation>();
        }

        public void StartAnimation(string name)
        {
            ani.Play(name);
        }

        public void StopAnimation(string name)
        {
            ani.Stop(name);
            // Scale returns to one so that a clip stopped midway leaves no scaled pose.
            transform.localScale = Vector3.one;
        }
    } // 매칭게임 타겟 오브젝트
}
