/*
 * Holds gift offers parsed from a server JSON array and hands them out one per call, picking the
 * active offer that ends soonest.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MelmeVio.Time;
using NamcoNativeIAP.SimpleJSON;


namespace MelmeVio
{
    namespace User
    {
        public class AvailableGifts
        {
            private List<GachaGift> data;

            
            public AvailableGifts()
            {
                data = new List<GachaGift>(0);
            }

            public void FromPayload(string _payload)
            {
                // Replaces any earlier list. Each array element is turned back into text so
                // JsonUtility can read it into a GachaGift.
                JSONArray json = JSON.Parse(_payload).AsArray;
                data = new List<GachaGift>(json.Count);
                for (int i = 0; i < json.Count; i++)
                {
                    data.Add(JsonUtility.FromJson<GachaGift>(json[i].ToString()));
                }
            }

            public GachaGift GetGift()
            {
                // Only gifts whose window holds the server time count. The strict greater-than
                // keeps the first of equal end times. The pick is removed so later calls skip it,
                // and null comes back when nothing is in range.
                GachaGift res = null;
                foreach (GachaGift ggEntry in data)
                {
                    if (ServerTime.Instance.IsInRange(ggEntry.StartAt, ggEntry.EndAt))
                    {
                        if (res == null)
                        {
                            res = ggEntry;
                        }
                        else if (res.EndAt > ggEntry.EndAt)
                        {
                            res = ggEntry;
                        }
                    }
                }

                data.Remove(res);

                return res;
            }
        }
    }
}
