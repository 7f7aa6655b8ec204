// Stands in for the embedded web view plugin (WebView.WebViewControl): the game only holds a reference to it; no page is shown.
using UnityEngine;

namespace WebView
{
    public class WebViewControl : MonoBehaviour
    {
    }
}
