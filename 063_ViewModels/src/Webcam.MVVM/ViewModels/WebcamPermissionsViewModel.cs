/*
 * Tracks whether the app may use the webcam and publishes this as the HasPermission data value,
 * seeded in the constructor by a synchronous check. RequestPermission either reports success at
 * once or starts a request whose outcome comes back through OnGranted or OnDenied, and
 * UpdatePermissionsRequest advances that pending request.
 */
using System;
using MVVM.Data;
using MVVM.ViewModel;
using MVVM.Actions;

namespace Webcam.MVVM {
	
	public class WebcamPermissionsViewModel : ViewModel {

		public WebcamPermissionsViewModel() {
			permissions = new WebcamPermissions();
			this.DataContext.SetValue<bool>( "HasPermission", permissions.CheckPermission() );
		}

		[DataAttribute("Has Permission", "True if application has permission to access webcam. False if application doesn't have permission.")]
		public bool HasPermission { get;  internal set; }

		[Action("Request Permission", "Request permission to access webcam from the user.")]
		public void RequestPermission() {
			// When permission is already held, no request is made, but HasPermission is still set
			// to true.
			if( !permissions.HasPermission ) {
				permissions.RequestPermission( OnGranted, OnDenied );
			}
			else {
				OnGranted();
			}
		}

		[Action("Update Permissions Request", "Update the status of asynchronous permission request.")]
		public void UpdatePermissionsRequest() {
			permissions.UpdatePermissionRequest();
		}

		private void OnGranted() {
			this.DataContext.SetValue<bool>("HasPermission", true );
		}

		private void OnDenied() {
			this.DataContext.SetValue<bool>("HasPermission", false );
		}

		private WebcamPermissions permissions;

	}
}
