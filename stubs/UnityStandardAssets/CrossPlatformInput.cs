// Stand-in of the engine's Standard Assets cross-platform input (UnityStandardAssets.
// CrossPlatformInput): not the engine. Virtual axes are registered by name and keep the value the
// game updates them with until removed.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        static readonly Dictionary<string, VirtualAxis> axes = new Dictionary<string, VirtualAxis>();

        public static void RegisterVirtualAxis(VirtualAxis axis)
        {
            if (axes.ContainsKey(axis.name)) Debug.LogError("There is already a virtual axis named " + axis.name + " registered.");
            else axes.Add(axis.name, axis);
        }

        // An axis nobody registered reads the device's, where nothing is pressed.
        public static float GetAxis(string name)
        {
            VirtualAxis axis;
            return axes.TryGetValue(name, out axis) ? axis.GetValue : Input.GetAxis(name);
        }

        public static void UnRegisterVirtualAxis(string name) { axes.Remove(name); }

        public class VirtualAxis
        {
            public VirtualAxis(string name) { this.name = name; }

            public string name { get; private set; }

            public float GetValue { get; private set; }

            public void Update(float value) { GetValue = value; }

            public void Remove() { UnRegisterVirtualAxis(name); }
        }
    }
}
