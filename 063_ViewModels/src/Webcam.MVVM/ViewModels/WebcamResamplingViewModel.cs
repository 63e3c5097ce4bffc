/*
 * Resamples a source texture to a configured size with bilinear filtering and publishes the result
 * as ResampledTexture. The setters only store width, height, flip and thread count in fields,
 * which the Resample action reads when it runs, so they must be called before Resample to take
 * effect. Setting a new source clears any earlier result.
 */
using MVVM.Data;
using MVVM.ViewModel;
using MVVM.Actions;
using UnityEngine;

namespace Webcam.MVVM {

	public class WebcamResamplingViewModel : ViewModel {

		[DataAttribute("Source Texture", "The texture that should be resampled.")]
		public Texture SourceTexture { get; internal set; }

		[DataAttribute("Resampled Texture", "The texture that has been resampled.")]
		public Texture ResampledTexture { get; internal set; }

		public WebcamResamplingViewModel() {
			resampler = new WebcamTextureResample();
		}
		

		public void SetThreadCount( int count ) {
			// Threads are rebuilt only when the count changes; a count of zero or less destroys
			// the existing threads and creates none.
			if( count!=configuredThreadCount ) {
				configuredThreadCount = count;
				resampler.DestroyResamplingThreads();
				if( count>0 ) {
					resampler.CreateResamplingThreads( count );
				}
			}
		}

		public void SetSourceTexture( Texture2D texture ) {
			this.DataContext.SetValue<Texture2D>("SourceTexture", texture );
			// Clears the old result so it is not shown against the new source.
			this.DataContext.SetValue<Texture>("ResampledTexture", null );
		}

		public void SetResampleResolution( int width, int height ) {
			resampleWidth = width;
			resampleHeight = height;
		}

		public void SetFlipVertically( bool flipVertically ) {
			this.flipVertically = flipVertically;
		}

		[Action("Resample", "Resample the configured source image to desired resolution.")]
		public void Resample() {

			Texture resampled = null;			
			Texture2D sourceTexture = this.SourceTexture as Texture2D;

			// If the source is null or not a Texture2D, resampled stays null and the published
			// result is cleared.
			if( sourceTexture!=null ) {
				resampled= resampler.ResampleBilinear( sourceTexture, resampleWidth, resampleHeight, flipVertically );
			}

			this.DataContext.SetValue<Texture>( "ResampledTexture", resampled );
		}

		private WebcamTextureResample resampler;
		/// <summary>
		/// Default target size is 128 by 128 until SetResampleResolution is called.
		/// </summary>
		private int resampleWidth = 128;
		private int resampleHeight = 128;
		private int configuredThreadCount = 0;
		private bool flipVertically = false;
	}
}
