// Stand-in for the EasyTouch plug-in (HedgehogTeam.EasyTouch): a tap from the host raises
// On_SimpleTap; the gesture's pickedObject is the tapped object when auto-select is on and its
// layer is among the 3D pickable layers. The cameras and flags set are kept.
using System.Collections.Generic;
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        public GameObject pickedObject;
    }

    public static class EasyTouch
    {
        public delegate void SimpleTapHandler(Gesture gesture);

        public static event SimpleTapHandler On_SimpleTap;

        /// <summary>The cameras that pick, in the order added.</summary>
        public static readonly List<Camera> Cameras = new List<Camera>();
        private static bool autoSelect = true;
        private static bool autoUpdatePickedObject = true;
        private static LayerMask pickableLayers = -1;

        public static void AddCamera(Camera cam, bool guiCam = false)
        {
            if (!Cameras.Contains(cam))
            {
                Cameras.Add(cam);
            }
        }

        public static void RemoveCamera(Camera cam) => Cameras.Remove(cam);
        public static void SetEnableAutoSelect(bool enable) => autoSelect = enable;
        public static void SetAutoUpdatePickedObject(bool value) => autoUpdatePickedObject = value;
        public static LayerMask Get3DPickableLayer() => pickableLayers;
        public static void Set3DPickableLayer(LayerMask mask) => pickableLayers = mask;

        /// <summary>Host: a tap on the object.</summary>
        public static void Tap(GameObject tapped)
        {
            bool picked = autoSelect && (pickableLayers.value & (1 << tapped.layer)) != 0;
            On_SimpleTap?.Invoke(new Gesture { pickedObject = picked ? tapped : null });
        }
    }
}
