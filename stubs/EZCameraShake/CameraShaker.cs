// A small working replacement for the EZ Camera Shake asset, which no registry serves.
using UnityEngine;

namespace EZCameraShake {
    public class CameraShaker : MonoBehaviour {
        public static CameraShaker Instance { get; private set; }

        private Vector3 rest;
        private float magnitude, roughness, fadeIn, fadeOut, age = -1;

        private void Awake() {
            Instance = this;
        }

        /// <summary>
        /// Grows to magnitude over fadeInTime, dies out over fadeOutTime; roughness is its speed.
        /// </summary>
        public void ShakeOnce(float magnitude, float roughness, float fadeInTime, float fadeOutTime) {
            if (age < 0)
                rest = transform.position;
            (this.magnitude, this.roughness, fadeIn, fadeOut, age) = (magnitude, roughness, fadeInTime, fadeOutTime, 0);
        }

        private void Update() {
            if (age < 0)
                return;
            age += Time.deltaTime;
            float strength = System.Math.Max(0, age < fadeIn ? age / fadeIn : 1 - (age - fadeIn) / fadeOut);
            double phase = age * roughness * 10;
            transform.position = rest + new Vector3((float)System.Math.Sin(phase), (float)System.Math.Cos(phase * 1.3), 0) * (magnitude * strength);
            if (strength == 0)
                age = -1;
        }
    }
}
