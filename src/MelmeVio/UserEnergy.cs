/*
 * Serializable records for JsonUtility: one user's energy entry with an id and two date strings,
 * and an envelope holding a list of such entries.
 */
using MelmeVio.Time;
using System;
using System.Collections.Generic;

namespace MelmeVio
{
    [Serializable]
    public class UserEnergy
    {
        public int id;
        public string timeToFill;
        public string unlimitedUntil;

    }

    [Serializable]
    public class UserEnergyCollectionEnvelope
    {
        public List<UserEnergy> collection; 
    }
}
