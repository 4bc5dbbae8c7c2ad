// Stand-in for EZ Camera Shake's CameraShaker (namespace EZCameraShake): nothing moves; each shake is
// kept (LastShake) for the caller or a test to read.
using UnityEngine;

namespace EZCameraShake
{
    public class CameraShakeInstance
    {
        public float Magnitude;
        public float Roughness;
        public float FadeInDuration;
        public float FadeOutDuration;
    }

    public class CameraShaker : MonoBehaviour
    {
        static CameraShaker instance;

        /// <summary>The shaker that woke last; one is made on first use when the scene has none.</summary>
        public static CameraShaker Instance
        {
            get
            {
                if (instance == null)
                    instance = new GameObject("CameraShaker").AddComponent<CameraShaker>();
                return instance;
            }
        }

        public CameraShakeInstance LastShake;

        void Awake()
        {
            instance = this;
        }

        public CameraShakeInstance ShakeOnce(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
        {
            LastShake = new CameraShakeInstance { Magnitude = magnitude, Roughness = roughness, FadeInDuration = fadeInTime, FadeOutDuration = fadeOutTime };
            return LastShake;
        }
    }
}
