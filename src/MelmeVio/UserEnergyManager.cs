/*
 * Keeps the player's energy as a single date, dateForMaxEnergy, which is the moment the bar
 * becomes full. The current points and both countdowns are derived from how far that date lies
 * ahead of server time. RequestEnergy fetches the server's record, and its callback overwrites
 * that date and the unlimited-pass string. RequestRefillEnergy asks the server for a refill and,
 * on success, spends the refill cost and marks the bar full now. While an unlimited pass lasts,
 * HasUnlimitedEnergy makes GetEnergy report the maximum.
 */
using MelmeVio;
using MelmeVio.Data;
using MelmeVio.Time;
using MelmeVio.User;
using System;
using UnityEngine;

namespace MelmeVio
{
    public class UserEnergyManager : MonoBehaviour
    {
        private static UserEnergyManager ms_instance;
        public static UserEnergyManager Instance { get { return ms_instance; } }

        /// <summary>
        /// The first instance to wake becomes Instance. A later instance removes only its own
        /// component, and OnDestroy clears the field only if it still points to this one.
        /// </summary>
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

        void Reset()
        {

        }


        /// <summary>
        /// Server time at which energy reaches MaxEnergy. Every energy getter measures from it, and
        /// a date already in the past means a full bar.
        /// </summary>
        DateTime dateForMaxEnergy;
        public DateTime DateForMaxEnergy
        {
            get
            {
                return dateForMaxEnergy;
            }
            set
            {
                dateForMaxEnergy = value;            
            }
        }   

        public int MaxEnergy
        {
            get { return SystemSettings.Instance.EnergyMaxPoints; }
        }

        public int SecondsForEnergyPoint
        {
            get { return SystemSettings.Instance.EnergyPointTime; }
        }

        public bool HasFullEnergy
        {
            get { return ServerTime.Instance.IsInThePast(dateForMaxEnergy); }
        }


        #region Unlimited Energy
        /// <summary>
        /// Raw end string of the unlimited pass. unlimitedUntilDateConverted caches its parse and
        /// is null until UnlimitedUntilDate is read after each SetUnlimitedUntilDate.
        /// </summary>
        string unlimitedUntilDate;
        DateTime? unlimitedUntilDateConverted;
        public DateTime UnlimitedUntilDate
        {
            get
            {
                // Parses lazily, once per string. A string that ParseServerTime rejects caches
                // DateTime.MaxValue, which HasUnlimitedEnergy then treats as a pass with no end
                // while the string is non-empty.
                if (unlimitedUntilDateConverted == null)
                {
                    DateTime aParsedTime;
                    if (ServerTime.ParseServerTime(
                           this.unlimitedUntilDate, out aParsedTime) == false)
                    {
                        unlimitedUntilDateConverted = DateTime.MaxValue;
                    }
                    else
                        unlimitedUntilDateConverted = aParsedTime;
                }

                return unlimitedUntilDateConverted.Value;
            }

        }

        public void SetUnlimitedUntilDate(string _unlimitedUntilDate)
        {
            this.unlimitedUntilDate = _unlimitedUntilDate;

            // Dropping the cache forces the next read of UnlimitedUntilDate to parse the new
            // string.
            unlimitedUntilDateConverted = null;
        }

        bool hasUnlimitedEnergy = false;
        public bool HasUnlimitedEnergy
        {
            get
            {
                if (string.IsNullOrEmpty(this.unlimitedUntilDate))
                {
                    return hasUnlimitedEnergy = false;
                }

                // Reads only the cached value, so right after SetUnlimitedUntilDate this is false
                // until UnlimitedUntilDate has been read. OnGetUserEnergySucces reads it right
                // after storing the string.
                hasUnlimitedEnergy =
                            (unlimitedUntilDateConverted != null) && (ServerTime.Instance.GetServerTime() < unlimitedUntilDateConverted.Value);

                return hasUnlimitedEnergy;
            }
        }

        public string GetUnlimitedEnergyTimeLeft()
        {
            if ( HasUnlimitedEnergy)
            {
                // GetSecondsSince of a future end is negative, so it is negated. Hours absorb
                // whole days and no field is padded, e.g. 1 day 2 h 3 min 4 s gives 26:3:4.
                TimeSpan ts = TimeSpan.FromSeconds( -ServerTime.Instance.GetSecondsSince(unlimitedUntilDateConverted.Value));
               
                return string.Format("{0:D1}:{1:D1}:{2:D1}", ts.Hours + ts.Days*24, ts.Minutes, ts.Seconds);
            }
            return null;
        }

        #endregion

        public int GetEnergy
        {
            get
            {
                int calculatedEnergy = MaxEnergy;
                if (HasUnlimitedEnergy)
                {
                    return calculatedEnergy;
                }

                int aSeconds = ServerTime.Instance.GetSecondsSince(dateForMaxEnergy);
                //         minus seconds           time -      +  max  >        now time
                //                                 before that  energy
                if (aSeconds < 0)
                {
                    // Each full or partial interval still ahead of dateForMaxEnergy costs one
                    // point. With MaxEnergy 5, 600 s per point and the date 1500 s ahead, aSeconds
                    // is -1500: 1500/600 removes 2 points and the 300 s remainder one more, giving
                    // 2. A date at or before now leaves MaxEnergy.
                    calculatedEnergy -= -aSeconds / SecondsForEnergyPoint;
                    if (-aSeconds % SecondsForEnergyPoint != 0)
                        calculatedEnergy--;
                }

                // A date more than MaxEnergy intervals ahead drives the result below zero; this is
                // only logged and the negative value is still returned.
                if (calculatedEnergy < 0)
                {
                    Debug.LogWarning("UserEnergyManager Error! dateForMaxEnergy is too much in the future! ");
                }
                return calculatedEnergy;
            }
        }

        public void CheckInfiniteEnery()
        {
            // Refreshes both energy and the unlimited pass from the server; nothing is checked
            // locally.
            RequestEnergy();          
        }

        // returns time left until next energy tick
        public TimeSpan GetTimeToNextEnergyPoint
        {
            get
            {
                int calculatedSeconds = 0;
                // Seconds until the bar is full, positive while dateForMaxEnergy is ahead. The
                // remainder modulo the point interval is the wait for the next point: 1500 s left
                // at 600 s per point gives 300 s, and an exact multiple gives zero.
                int aSeconds = -ServerTime.Instance.GetSecondsSince(dateForMaxEnergy);
                //         minus seconds           time -      +  max     >        now time
                //                                 before that  energyu
                if (aSeconds < 0)
                {
                    calculatedSeconds = 0; // nu trebuie afisat un timp negativ
                }
                else
                {
                    calculatedSeconds = aSeconds % SecondsForEnergyPoint;
                }

                TimeSpan ts = TimeSpan.FromSeconds(calculatedSeconds);
                return ts;
            }
        }

        // returns time left to have the energy bar full
        public TimeSpan GetTimeToFullEnergy
        {
            get
            {
                int calculatedSeconds = 0;
                // Clamped to the range 0 to MaxEnergy × SecondsForEnergyPoint, so a date too far
                // ahead is logged and shown as one full recharge at most, e.g. 3000 s for 5 points
                // of 600 s.
                calculatedSeconds = -ServerTime.Instance.GetSecondsSince(dateForMaxEnergy);
                //         minus seconds           time -      +  max     >        now time
                //                                 before that  energyu
                if (calculatedSeconds < 0)
                {
                    calculatedSeconds = 0; // nu trebuie afisat un timp negativ
                }

                if (calculatedSeconds > MaxEnergy * SecondsForEnergyPoint)
                {
                    Debug.LogWarning("UserEnergyManager Error! dateForMaxEnergy is too much in the future! ");
                    calculatedSeconds = MaxEnergy * SecondsForEnergyPoint;
                }

                TimeSpan ts = TimeSpan.FromSeconds(calculatedSeconds);
                return ts;
            }
        }

       void SetAsEnergyFull()
       {
            // A zero offset puts the full-bar date at the current server time, so GetEnergy
            // returns MaxEnergy from now on.
            dateForMaxEnergy = ServerTime.Instance.GetDateInFuture(TimeSpan.FromSeconds(0));
        }
        public void SyncEnergy( string dateTimeStr )
        {
            // Overwrites dateForMaxEnergy with whatever ParseServerTime outputs for the server's
            // string.
            ServerTime.ParseServerTime(dateTimeStr, out dateForMaxEnergy);
        }

        public void RequestEnergy()
        {
            // A GET request with no body. Its response arrives later through OnGetUserEnergySucces
            // or OnGetUserEnergyFailed.
            RequestUserEnergy _req = new RequestUserEnergy(RequestManagerPlayer.Instance);
            _req.Init(RequestBase.MethodEnum.get, null);
            _req.SetCallbacks(OnGetUserEnergySucces, OnGetUserEnergyFailed);
            RequestManagerPlayer.Instance.MakeRequest(_req);
        }


        private void OnGetUserEnergySucces(RequestBase _req)
        {
            string jsonPath = _req.GetResponsePayload();
            // An empty payload leaves the energy date and the pass untouched.
            if (jsonPath.Length > 0)
            {
                UserEnergyCollectionEnvelope userEnergyCollection = new UserEnergyCollectionEnvelope();
                // JsonUtility cannot parse a top-level JSON array, so the payload is wrapped as
                // the collection field of an envelope object.
                jsonPath = "{\"collection\": " + jsonPath + "}";

                JsonUtility.FromJsonOverwrite(jsonPath, userEnergyCollection);

                // Only the first record is used: timeToFill dates the full bar, and an active
                // unlimited pass moves that date to the pass's end.
                if (userEnergyCollection.collection != null && userEnergyCollection.collection.Count > 0)
                    SyncEnergy(userEnergyCollection.collection[0].timeToFill);
                if (userEnergyCollection.collection != null &&
                    userEnergyCollection.collection.Count > 0 &&
                   !string.IsNullOrEmpty(userEnergyCollection.collection[0].unlimitedUntil))
                {
                    // Storing the string clears the cached parse. The UnlimitedUntilDate read just
                    // below fills it again, and HasUnlimitedEnergy depends on that.
                    SetUnlimitedUntilDate(userEnergyCollection.collection[0].unlimitedUntil);
                    if (ServerTime.Instance.GetServerTime() < UnlimitedUntilDate)
                    { // daca acuma stie syncronizat sa seteze sa faca focus pe energie dela ticketul unlimited
                        SyncEnergy(userEnergyCollection.collection[0].unlimitedUntil);
                    } 
                } 
            }
        }

        private void OnGetUserEnergyFailed(RequestBase _req)
        {
        }

        public void RequestRefillEnergy( System.Action onSuccess)
        {
            RequestRefillEnergy _req = new RequestRefillEnergy(RequestManagerPlayer.Instance);
            _req.Init(RequestBase.MethodEnum.put, null);
            // onSuccess runs after OnRefillEnergySuccess whether or not the inventory could pay
            // the refill cost.
            _req.SetCallbacks((RequestBase r) => { OnRefillEnergySuccess(r); if (onSuccess != null) onSuccess(); }, OnRefillEnergyError);
            RequestManagerPlayer.Instance.MakeRequest(_req);
        }

        private void OnRefillEnergySuccess(RequestBase request)
        {
            // The server has accepted the refill. The bar is set full locally only if the refill
            // cost can be removed from the inventory.
            if(User.User.Instance.GetInventory.RemoveReward(SystemSettings.Instance.EnergyRefillCost))
            {
                SetAsEnergyFull();
            }
        }

        private void OnRefillEnergyError(RequestBase request)
        {
            NetRequestBase aNetRequest = request as NetRequestBase;
        }
    }
}
