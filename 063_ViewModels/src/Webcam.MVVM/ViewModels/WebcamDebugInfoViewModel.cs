/*
 * Builds display strings that describe the currently selected webcam and its texture, and pushes
 * them to the data context each time RefreshDebugInfo runs. The last shown device and texture are
 * cached, so the camera label and the resolution strings are rebuilt only when those objects
 * change. Rotation and mirroring are read again on every call because they can change while the
 * same texture stays in use. The string fields keep their values between calls and start from the
 * defaults declared below.
 */
using System;
using UnityEngine;
using MVVM.Data;
using MVVM.ViewModel;
using MVVM.Actions;

namespace Webcam.MVVM {

	public class WebcamDebugInfoViewModel : ViewModel {

		[DataAttribute("Resolution X", "The displayed texture width.")]
		public string ResolutionX { get; internal set; }

		[DataAttribute("Resolution Y", "The displayed texture height,")]
		public string ResolutionY { get; internal set; }

		[DataAttribute("Rotation", "The texture rotation.")]
		public string Rotation { get; internal set; }

		[DataAttribute("Vertically Mirrored", "Boolean indicating if texture is upside down.")]
		public string VerticallyMirrored { get; internal set; }

		[DataAttribute("Selected Camera", "String describing the selected camera.")]
		public string SelectedCamera { get; internal set; }

		[Action("Refresh Debug Info", "Refresh the debug information.")]
		public void RefreshDebugInfo() {
			Webcam device = WebcamDeviceManager.GetOrCreateInstance().DeviceSelection.SelectedDevice;
			// Reference comparison, so the label is rebuilt only when a different device object is
			// selected, e.g. a rear device named Cam gives "Cam (rear)".
			if( displayedDevice != device ) {
				displayedDevice = device;
				if( displayedDevice!=null ) {
					selectedCamera = string.Format( "{0} ({1})", device.Name, device.FrontFacing ? "front" : "rear" );
				}
				else {
					selectedCamera = "None";
				}
			}
			
			WebCamTexture texture = null;
			if( displayedDevice!=null ) {
				texture = displayedDevice.Texture;
			}
			else {
				texture = null;
			}
			
			// Width and height are captured only when the texture object is replaced; a texture
			// that changes size in place keeps the earlier strings.
			if( texture!=displayedTexture) {
				displayedTexture=texture;
				if( displayedTexture!=null ) {
					resolutionX = string.Format( "{0}", displayedTexture.width );
					resolutionY = string.Format( "{0}", displayedTexture.height );
				}
				else {
					// With no texture, all four values go back to their initial defaults.
					resolutionX = "0";
					resolutionY = "0";
					rotation = "0.0f (degrees)";
					verticallyMirrored = "false";
				}
			}

			// Read on every call, unlike the cached values above.
			if( displayedTexture!=null ) {
				float wrappedAngle = Webcam.WrapRotationAngle( displayedTexture.videoRotationAngle );
				rotation = string.Format( "{0}  (degrees)", wrappedAngle );

				bool flip = Webcam.DetermineFlipY( wrappedAngle, displayedDevice.Texture.videoVerticallyMirrored );
				verticallyMirrored = string.Format( "{0}", flip ? "Vertically Mirrored" : "" );
			}

			// All five values are published on every call, even when none changed.
			DataContext.SetValue<string>( "ResolutionX", resolutionX );
			DataContext.SetValue<string>( "ResolutionY", resolutionY );
			DataContext.SetValue<string>( "Rotation", rotation );
			DataContext.SetValue<string>( "VerticallyMirrored", verticallyMirrored );
			DataContext.SetValue<string>( "SelectedCamera", selectedCamera );
		}


		private Webcam displayedDevice;
		private WebCamTexture displayedTexture;

		private string resolutionX = "0";
		private string resolutionY = "0";
		private string rotation = "0.0f (degrees)";
		private string verticallyMirrored = "false";
		private string selectedCamera = "None";
	}	
}
