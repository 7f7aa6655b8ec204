/*
 * Serializable record tying a game user id to that player's Facebook id and display name.
 */
using NamcoNativeIAP.SimpleJSON;
using MelmeVio.User;
using UnityEngine;
using System;

namespace MelmeVio
{
    namespace User
    {
        [Serializable]
        public class Friend
        {
            public int userId;
            public string facebookId;
            public string facebookName;
        }
    }
}
