/*
 * Empty marker component that HyperText uses to find and destroy its underline boxes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Legal
{
    public class UnderlineHelper : MonoBehaviour
    {
    }
}
