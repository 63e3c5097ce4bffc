/*
 * Loads an image's encoded bytes as a TextAsset, either from Resources or from the asset bundle,
 * waiting one frame at a time until the request completes. It then decodes the bytes into a new
 * texture and shows it on the object's RawImage. LoadImage runs as a coroutine, and LoadedTexture
 * stays null until a decode succeeds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Acronym
{
	/// <summary>
	/// A picture on a page whose image is loaded with the page, from Resources or the book's bundle.
	/// </summary>
	[RequireComponent (typeof(RawImage))]
	public class UIDynamicImage : MonoBehaviour
	{
		public ResourceReference bytesAsset;

		private Texture2D loadedTexture;

		public Texture2D LoadedTexture { get { return loadedTexture; } }

		public IEnumerator LoadImage(bool useResourcesInsteadOfAssetbundles)
		{
			TextAsset textAsset;

			if(useResourcesInsteadOfAssetbundles)
			{
				ResourceRequest request = bytesAsset.LoadAsync();
				while(!request.isDone)
					yield return null;
				textAsset = request.asset as TextAsset;
			}
			else
			{
				AssetBundleRequest request = bytesAsset.LoadAsync_AB("bookResources", "bytes");
				while(!request.isDone)
					yield return null;
				textAsset = request.asset as TextAsset;
			}

			if(textAsset != null)
			{
				Texture2D texture = new Texture2D(2, 2, TextureFormat.RGB24, false);

				if(texture.LoadImage(textAsset.bytes))
				{
					loadedTexture = texture;
					GetComponent<RawImage>().texture = texture;
				}
				else
				{
					Debug.LogWarning("Unable to load texture!");
					// A failed decode frees the new texture and leaves both the RawImage and
					// LoadedTexture as they were.
					Destroy(texture);
				}
			}
		}
	}
}
