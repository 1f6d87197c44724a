// Replacement for CrossPlatformInputManager from Unity's sample assets: virtual axes that scripts
// register and set, with the engine's Input axes behind them.
using System.Collections.Generic;
using UnityEngine;

namespace UnitySampleAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        private static Dictionary<string, VirtualAxis> _virtualAxes = new Dictionary<string, VirtualAxis>();

        // A registered virtual axis answers; else the engine's Input axis of that name.
        public static float GetAxis(string name)
        {
            VirtualAxis axis;
            return _virtualAxes.TryGetValue(name, out axis) ? axis.GetValue : Input.GetAxis(name);
        }

        public class VirtualAxis
        {
            private float _value;

            public string name { get; private set; }

            public VirtualAxis(string name, bool matchWithInputManager)
            {
                this.name = name;
                _virtualAxes[name] = this;
            }

            public float GetValue
            {
                get { return _value; }
            }

            public void Update(float value)
            {
                _value = value;
            }

            public void Remove()
            {
                _virtualAxes.Remove(name);
            }
        }
    }
}
