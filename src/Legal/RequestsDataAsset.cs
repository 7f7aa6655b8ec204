using System;
using UnityEngine;


namespace Legal
{
    [CreateAssetMenu(fileName = "RequestsDataAsset", menuName = "Legal/RequestsDataAsset", order = 0)]
    public class RequestsDataAsset : ScriptableObject
    {
        [Serializable]
        public class RequestData
        {
            public HttpRequest.MethodEnum method;
            public string apiName;
            private string GetLocale()
            {
                string retVal = "en-US";
                if (LegalManager.CountryCodes.ContainsKey(Application.systemLanguage))
                {
                    retVal = LegalManager.CountryCodes[Application.systemLanguage];
                }
                return retVal;
            }
            private string GetPlatform()
            {
                string retVal = "ios";
#if UNITY_STANDALONE_WIN
                retVal = "windows";
#elif UNITY_STANDALONE_OSX
                retVal = "osx";
#elif UNITY_STANDALONE_LINUX
                retVal = "linux";
#elif UNITY_ANDROID
                retVal = "android";
#elif UNITY_IOS
                retVal = "ios";
#endif
                return retVal;
            }
            public string GetUrl()
            {
                string retVal = SystemSettings.Instance.GetBaseServerURL() + apiName;
                retVal = retVal.Replace("{platform}", GetPlatform());
                retVal = retVal.Replace("{locale}", GetLocale());
                return retVal;
            }
        }
        public string gameId;
        public RequestData getEula;
        public RequestData getEulaNoAuth;
        public RequestData acceptEula;
        public RequestData gdprLink;
    };
}
