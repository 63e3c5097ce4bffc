/*
 * Caches the VideoPlayer on this object; its Update does nothing.
 */
using UnityEngine;
using UnityEngine.Video;

public class VideoLogger : MonoBehaviour {
	private VideoPlayer videoPlayer;

	private void Start(){
		videoPlayer = GetComponent<VideoPlayer>();
	}

	private void Update(){
	}
}
