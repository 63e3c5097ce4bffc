namespace Webcam
{
    /// <summary>
    /// The selected camera: the first one listed by the device at first. Selecting another camera stops the
    /// recording of the one selected before.
    /// </summary>
    public class WebcamDeviceSelection
    {
        private readonly Webcam[] frontFacingDevices;
        private readonly Webcam[] rearFacingDevices;

        public WebcamDeviceSelection(Webcam[] devices, Webcam[] frontFacingDevices, Webcam[] rearFacingDevices)
        {
            this.frontFacingDevices = frontFacingDevices;
            this.rearFacingDevices = rearFacingDevices;
            SelectedDevice = devices.Length > 0 ? devices[0] : null;
        }

        public Webcam SelectedDevice { get; private set; }

        public bool CanSwapFrontRear
        {
            get { return frontFacingDevices.Length > 0 && rearFacingDevices.Length > 0; }
        }

        public void SelectFrontCamera()
        {
            if (frontFacingDevices.Length > 0)
            {
                Select(frontFacingDevices[0]);
            }
        }

        public void SelectRearCamera()
        {
            if (rearFacingDevices.Length > 0)
            {
                Select(rearFacingDevices[0]);
            }
        }

        /// <summary>
        /// Selects a rear camera if a front one is selected, else a front one; nothing if the device lacks either.
        /// </summary>
        public void Swap()
        {
            if (!CanSwapFrontRear)
            {
                return;
            }

            if (SelectedDevice != null && SelectedDevice.FrontFacing)
            {
                SelectRearCamera();
            }
            else
            {
                SelectFrontCamera();
            }
        }

        private void Select(Webcam device)
        {
            if (device == SelectedDevice)
            {
                return;
            }

            if (SelectedDevice != null)
            {
                SelectedDevice.StopRecordng();
            }

            SelectedDevice = device;
        }
    }
}
