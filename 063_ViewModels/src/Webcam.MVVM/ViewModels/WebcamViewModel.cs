/*
 * Exposes the selected webcam's live texture, orientation, facing and a captured snapshot as data
 * values, with actions to swap cameras, start or stop recording, and take full, cropped or
 * aspect-ratio snapshots. Every action goes through the shared device manager and its current
 * selection. After any change to selection or recording state, UpdateLiveTexture and
 * UpdateFrontFacing republish the texture, orientation, facing flags and platform flag.
 * Orientation is otherwise refreshed only when RefreshLiveTextureOrientation runs, so a rotation
 * change on the same texture is not seen until then. Snapshots are held in one WebcamSnapshot
 * whose Image is republished after each capture.
 */
using System;
using UnityEngine;
using MVVM.Data;
using MVVM.ViewModel;
using MVVM.Actions;

namespace Webcam.MVVM {


	/// <summary>
	/// ViewModel for displaying a webcam image.
	/// </summary>
	public class WebcamViewModel : ViewModel {

		public WebcamViewModel() {
			this.webcamSnapshot = new WebcamSnapshot();
			this.deviceManager = WebcamDeviceManager.GetOrCreateInstance();
			bool canSwap = deviceManager.DeviceSelection.CanSwapFrontRear;
			// CanSwap is published only here; Swap and the recording actions do not update it.
			this.DataContext.SetValue<bool>("CanSwap", canSwap );
			this.UpdateLiveTexture();
			this.UpdateFrontFacing();
		}


		[DataAttribute("Live Texture", "Recorded image of current selected camera.")]
		public Texture LiveTexture { get; internal set; }

		[DataAttribute("Live Texture Rotation", "The rotation angle of live texture in degrees.")]
		public float LiveTextureRotation { get; internal set; }

		[DataAttribute("Live Texture Mirrored", "Boolean indicating if the live texture is mirrored (vertically).")]
		public bool LiveTextureMirrored { get; internal set; }

		[DataAttribute("Snapshot", "Captured snapshot of recorded image. Can be captured using Capture action.")]
		public Texture Snapshot { get; internal set; }

		[DataAttribute("CanSwap", "Boolean flag indicating if swapping between front and rear camera is possible.")]
		public bool CanSwap { get; internal set; }

		[DataAttribute("FrontFacing", "Boolean flag indicating if camera is front facing.")]
		public bool FrontFacing { get; internal set; }

		[DataAttribute("RearFacing", "Boolean flag indicating if camera id rear facing.")]
		public bool RearFacing { get; internal set; }

		[DataAttribute("PlatformInverted", "Boolean flag indicating if the image is inverted by platform.")]
		public bool PlatformInverted { get; internal set; }



		[Action("Swap", "Swap between front and rear camera.")]
		public void SwapSelectedCamera() {
			// The manager is assigned in the constructor, so this guard only returns early if
			// GetOrCreateInstance yielded null.
			if( deviceManager==null ) {
				return;
			}

			if( deviceManager.DeviceSelection.CanSwapFrontRear ) {
				Webcam device = deviceManager.DeviceSelection.SelectedDevice;
				// The recording state is saved before Swap, and the newly selected device is
				// started only if the previous one was recording.
				bool recording = device!=null && device.IsRecording;
				deviceManager.DeviceSelection.Swap();
				// We don't know which device will be selected next, so we have to recheck.
				if( recording ) {
					device = deviceManager.DeviceSelection.SelectedDevice;
					if( device!=null ) {
						device.StartRecording();
					}
				}
			}
			// Texture and facing are republished even when no swap was possible.
			UpdateLiveTexture();
			UpdateFrontFacing();
		}

		[Action("Start Recording", "Start recording live image with selected camera.")]
		public void StartRecording() {
			if( deviceManager==null ) {
				return;
			}

			Webcam device = deviceManager.DeviceSelection.SelectedDevice;
			if( device!=null ) {				
				device.StartRecording();
			}
			// Runs even when no device is selected, which publishes a null texture, FrontFacing
			// false and RearFacing true.
			UpdateLiveTexture();
			UpdateFrontFacing();
		}

		[Action("Stop Recording", "Stop recording live image with selected camera.")]
		public void StopRecording() {
			if( deviceManager==null ) {
				return;
			}

			Webcam device = deviceManager.DeviceSelection.SelectedDevice;
			if( device!=null ) {				
				device.StopRecordng();
			}
			UpdateLiveTexture();
			UpdateFrontFacing();
		}


		[Action("Capture", "Capture snapshot of live image.")]
		public void Capture() {
			if( this.deviceManager==null ) {
				return;
			}

			Webcam device = deviceManager.DeviceSelection.SelectedDevice;
			// With no selected device nothing is published, so the previous Snapshot stays
			// visible.
			if( device!=null ) {
				webcamSnapshot.Capture( device.Texture );
				this.DataContext.SetValue<Texture2D>( "Snapshot", webcamSnapshot.Image );
			}
		}

		[Action("Capture Cropped", "Capture cropped snapshot of live image.")]
		public void CaptureCropped( int width, int height ) {
			if( this.deviceManager==null ) {
				return;
			}

			Webcam device = deviceManager.DeviceSelection.SelectedDevice;
			if( device!=null ) {
				// Width and height are passed through unchecked to the snapshot object.
				webcamSnapshot.CaptureCropped( device.Texture, width, height );
				this.DataContext.SetValue<Texture2D>( "Snapshot", webcamSnapshot.Image );
			}
		}


		[Action("Capture Cropped (Aspect Ratio)", "Capture cropped snapshot of live image.")]
		public void CaptureAspectRatio( float widthOverHeight ) {
			if( this.deviceManager==null ) {
				return;
			}

			Webcam device = deviceManager.DeviceSelection.SelectedDevice;
			if( device!=null ) {
				webcamSnapshot.CaptureAspectRatio( device.Texture, widthOverHeight );
				this.DataContext.SetValue<Texture2D>( "Snapshot", webcamSnapshot.Image );
			}
		}


		[Action("Refresh Live Texture Orientation", "Refresh the LiveTextureRotation and LiveTextureMirrored data properties.")]
		public void RefreshLiveTextureOrientation() {
			if( this.deviceManager==null ) {
				return;
			}

			Webcam device = deviceManager.DeviceSelection.SelectedDevice;
			// Returning here keeps the previously published rotation and mirror values.
			if( device == null ) {
				return;
			}

			if( device.Texture!=null ) {
				// The wrapped angle is both published and used to decide the flip, so the two
				// values always agree.
				float wrappedAngle = Webcam.WrapRotationAngle( device.Texture.videoRotationAngle );
				bool flipY = Webcam.DetermineFlipY( wrappedAngle, device.Texture.videoVerticallyMirrored );
				this.DataContext.SetValue<float>("LiveTextureRotation", wrappedAngle );
				this.DataContext.SetValue<bool>("LiveTextureMirrored", flipY );
			}
			else {
				// Without a texture, the view gets rotation 0 and no mirroring.
				this.DataContext.SetValue<float>("LiveTextureRotation", 0.0f );
				this.DataContext.SetValue<bool>("LiveTextureMirrored", false );
			}
		}








		/// <summary>
		/// Publishes the selected device's texture, or null when there is no manager or device,
		/// then refreshes orientation so rotation and mirroring match that texture.
		/// </summary>
		private void UpdateLiveTexture() {
			Texture texture = null;
			if( this.deviceManager!=null ) {
				Webcam device = deviceManager.DeviceSelection.SelectedDevice;
				if( device!=null ) {
					texture = device.Texture;
				}
			}
			this.DataContext.SetValue<Texture>( "LiveTexture", texture );
			RefreshLiveTextureOrientation();
		}

		private void UpdateFrontFacing() {
			bool frontFacing = false;
			if( deviceManager!=null ) {
				Webcam device = deviceManager.DeviceSelection.SelectedDevice;
				if( device!=null ) {
					frontFacing = device.FrontFacing;
				}
			}
			this.DataContext.SetValue<bool>( "FrontFacing", frontFacing );
			// RearFacing is always the negation of FrontFacing.
			this.DataContext.SetValue<bool>( "RearFacing", !frontFacing );


			bool platformInverted = false;
			// True only on the iOS player; it does not depend on the selected device.
			if( Application.platform==RuntimePlatform.IPhonePlayer ) {
				platformInverted = true;
			}
			this.DataContext.SetValue<bool>( "PlatformInverted", platformInverted );
		}


		/// <summary>
		/// Shared manager obtained once in the constructor; selection and recording state live
		/// there, not in this view model.
		/// </summary>
		private WebcamDeviceManager deviceManager;
		private WebcamSnapshot webcamSnapshot;
	}
}
