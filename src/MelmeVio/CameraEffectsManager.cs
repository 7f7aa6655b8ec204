using UnityEngine;

namespace MelmeVio
{
    /// <summary>
    /// Scene singleton for the camera effects over the battle (the desaturation at the end of a
    /// battle). While an effect is on, objects created under an affected widget take its layer.
    /// </summary>
    public class CameraEffectsManager : MonoBehaviour
    {
        private static CameraEffectsManager ms_instance;
        public static CameraEffectsManager Instance { get { return ms_instance; } }

        private bool desaturationActive;

        void Awake()
        {
            if (ms_instance == null)
            {
                ms_instance = this;
                return;
            }

            DestroyImmediate(this);
        }

        void OnDestroy()
        {
            if (object.ReferenceEquals(ms_instance, this))
                ms_instance = null;
        }

        public bool IsAnyEffectActive()
        {
            return desaturationActive;
        }

        public void SetDesaturation(bool bValue)
        {
            desaturationActive = bValue;
        }
    }
}
