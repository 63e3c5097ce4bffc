/*
 * Keeps a single manager object that lists the device's cameras once, when the component wakes. It
 * splits them into front-facing and rear-facing cameras and builds the selection from that list.
 * GetOrCreateInstance creates the object on first use and keeps it across scene loads. When the
 * object is destroyed, it stops recording on every listed camera and clears the static instance
 * only if that instance is this one.
 */
using System.Linq;
using UnityEngine;

namespace Webcam
{
    /// <summary>
    /// Knows the cameras of the device, front and rear facing, and which one is selected. One instance lives on its
    /// own game object across scenes.
    /// </summary>
    public class WebcamDeviceManager : MonoBehaviour
    {
        private static WebcamDeviceManager instance;

        public Webcam[] FrontFacingDevices { get; private set; }

        public Webcam[] RearFacingDevices { get; private set; }

        public WebcamDeviceSelection DeviceSelection { get; private set; }

        public static WebcamDeviceManager GetOrCreateInstance()
        {
            if (instance == null)
            {
                GameObject managerObject = new GameObject("WebcamDeviceManager");
                DontDestroyOnLoad(managerObject);
                instance = managerObject.AddComponent<WebcamDeviceManager>();
            }

            return instance;
        }

        private void Awake()
        {
            // WebCamTexture.devices is read only here, so cameras attached after this are never
            // listed.
            Webcam[] devices = WebCamTexture.devices.Select(device => new Webcam(device)).ToArray();
            FrontFacingDevices = devices.Where(device => device.FrontFacing).ToArray();
            RearFacingDevices = devices.Where(device => !device.FrontFacing).ToArray();
            DeviceSelection = new WebcamDeviceSelection(devices, FrontFacingDevices, RearFacingDevices);
        }

        private void OnDestroy()
        {
            foreach (Webcam device in FrontFacingDevices.Concat(RearFacingDevices))
            {
                device.StopRecordng();
            }

            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
