/*
 * Describes one gift offer from the server and opens it. JsonUtility fills the public fields and
 * the private SerializeField date strings, which StartAt and EndAt parse on first use.
 * GetFirstReward sends a gift-open request keyed by the gift id and passes the returned
 * referenceId to the caller.
 */
using System;
using UnityEngine;
using NamcoNativeIAP.SimpleJSON;


namespace MelmeVio
{
    namespace User
    {
        public class GachaGift
        {
            public int id;
            public string name;
            public int type; //GIFT_1 GIFT_2 OPEN_BOOSTER
            public int active;
            public int autoOpen; //GIFT_2
            public string description;
            private int? firstRewardId;
            
            /// <summary>
            /// Raw server text, kept private and read only through the caching properties below.
            /// </summary>
            [SerializeField]
            private string startAt;
            private DateTime? startAtConverted;
            [SerializeField]
            private string endAt;
            private DateTime? endAtConverted;
            public string createdAt;
            public string modifiedAt;

            /// <summary>
            /// Reports the gift's own id, which GetFirstReward sends as the gift to open.
            /// </summary>
            public int FirstRewardId
            {
                get
                {
                    return id;
                }
            }

            /// <summary>
            /// Parsed once and cached. Text that ParseServerTime rejects becomes DateTime.MinValue,
            /// and since that result is cached too, later reads never retry the parse.
            /// </summary>
            public DateTime StartAt
            {
                get
                {
                    if (!startAtConverted.HasValue)
                    {
                        DateTime res;
                        if (!Time.ServerTime.ParseServerTime(startAt, out res))
                        {
                            startAtConverted = DateTime.MinValue;
                        }
                        else
                        {
                            startAtConverted = res;
                        }
                    }
                    return startAtConverted.Value;
                }
            }

            public DateTime EndAt
            {
                get
                {
                    // Same caching rule as StartAt.
                    if (!endAtConverted.HasValue)
                    {
                        DateTime res;
                        if (!Time.ServerTime.ParseServerTime(endAt, out res))
                        {
                            endAtConverted = DateTime.MinValue;
                        }
                        else
                        {
                            endAtConverted = res;
                        }
                    }
                    return endAtConverted.Value;
                }
            }

            public void GetFirstReward(Action<int> _onSuccess)
            {
                // Only a success callback is attached here, so nothing in this method reacts to a
                // failed request.
                RequestGiftOpen request = new RequestGiftOpen(RequestManagerPlayer.Instance, FirstRewardId);

                request.SetCallbacks(MakeCallback(_onSuccess));

                RequestManagerPlayer.Instance.MakeRequest(request);
            }

            RequestBase.RequestCompletionDelegate MakeCallback(Action<int> _onSuccess)
            {
                return delegate (RequestBase request)
                {
                    // Reads referenceId from the JSON object in the response payload as an integer
                    // and hands it to the caller's action.
                    JSONClass json = JSON.Parse(request.GetResponsePayload()).AsObject;
                    _onSuccess(json["referenceId"].AsInt);
                };
            }
        }
    }
}
