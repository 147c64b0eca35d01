// Stand-in for the EasyTouch plug-in (HedgehogTeam.EasyTouch): a tap from the host raises
// On_SimpleTap; the gesture's pickedObject is the tapped object when auto-select is on, its layer
// is among the 3D pickable layers, it has an enabled collider and a kept camera has it in view.
// The main camera is kept until it is removed; destroyed cameras drop out.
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
        private static Camera mainKept;
        private static bool autoSelect = true;
        private static bool autoUpdatePickedObject = true;
        private static LayerMask pickableLayers = -1;

        public static void AddCamera(Camera cam, bool guiCam = false)
        {
            KeepCameras();
            if (!Cameras.Contains(cam))
            {
                Cameras.Add(cam);
            }
        }

        public static void RemoveCamera(Camera cam)
        {
            KeepCameras();
            Cameras.Remove(cam);
        }

        /// <summary>Drops destroyed cameras and keeps each new main camera once.</summary>
        private static void KeepCameras()
        {
            Cameras.RemoveAll(c => c == null);
            Camera main = Camera.main;
            if (main != null && main != mainKept)
            {
                mainKept = main;
                Cameras.Insert(0, main);
            }
        }

        public static void SetEnableAutoSelect(bool enable) => autoSelect = enable;
        public static void SetAutoUpdatePickedObject(bool value) => autoUpdatePickedObject = value;
        public static LayerMask Get3DPickableLayer() => pickableLayers;
        public static void Set3DPickableLayer(LayerMask mask) => pickableLayers = mask;

        /// <summary>Host: a tap on the object.</summary>
        public static void Tap(GameObject tapped)
        {
            KeepCameras();
            Collider collider = tapped.GetComponent<Collider>();
            bool picked = autoSelect && (pickableLayers.value & (1 << tapped.layer)) != 0 && collider != null && collider.enabled
                && Cameras.Exists(c => InView(c.WorldToViewportPoint(tapped.transform.position)));
            On_SimpleTap?.Invoke(new Gesture { pickedObject = picked ? tapped : null });
        }

        private static bool InView(Vector3 v) => v.x >= 0 && v.x <= 1 && v.y >= 0 && v.y <= 1;
    }
}
