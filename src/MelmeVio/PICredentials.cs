/*
 * Serializable holder for one Credentials value, null until assigned.
 */
using UnityEngine;

namespace MelmeVio
{
    namespace User
    {
        [System.Serializable]
        public class PICredentials
        {
            public Credentials userPI = null;
        }
    }
}
