/*
 * Callback contract for web view page events, each given the URL; the error callbacks also receive
 * the code and description as strings.
 */
namespace WebView {
    public interface WebViewListener {
        /// <summary>
        /// Receives only the URL and returns void, so it gives back no decision about loading.
        /// </summary>
        void shouldOverrideUrlLoading(string url);
        void onPageStarted(string url);
        void onPageFinished(string url);
        //android specific
        void doUpdateVisitedHistory(string url, bool reloaded);
        void onReceivedError(string errorCode, string description, string failingUrl);
        // IOS specific
        void shouldStartLoadWithRequest(string url);
        void webViewDidStartLoad(string url);
        void webViewDidFinishLoad(string url);
        void didFailLoadWithError(string errorCode, string description, string failingUrl);
    }
}
