/*
 * Holds the signed-in account's id, login, social profile and friend list, and persists them as
 * pretty-printed JSON passed through Crypto.Encrypt into credentials.txt under Unity's persistent
 * data path. Load restores that file over the current object in place. Each Update, logout and
 * switch method changes fields and then calls Save at once. Friend avatars are kept apart from the
 * JSON, as one PNG file per Facebook id, and read back as textures or sprites.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace MelmeVio.User
{
    [Serializable]
    public class Credentials
    {
        public int id;
        public string username;
        public string password;

        /// <summary>
        /// NonSerialized keeps this counter out of the JSON written by Save and read by Load, so it
        /// starts at 0 each run and only AddFriend raises it.
        /// </summary>
        [NonSerialized]
        public int countFriendRequests;

        public string facebookId;
        /// <summary>
        /// OnLogout puts this placeholder name back when the social profile is cleared.
        /// </summary>
        public string facebookName = defaultFacebookName;
        public List<Friend> friendList = new List<Friend>();

        public Credentials()
        {
            id = 0;
        }

        public static string defaultFacebookName { get { return "Anonymous"; } }

        private string fileName { get { return Application.persistentDataPath + "/credentials.txt"; } }

        public void UpdateCredentials(string str)
        {
            // FromJsonOverwrite replaces only the fields present in str and leaves the rest as
            // they were; Save still runs when parsing throws.
            try { JsonUtility.FromJsonOverwrite(str, this); }
            catch (Exception) {}
            Save();
        }

        /// <summary>
        /// The JSON wraps the account in a userPI object; only id, username and password are
        /// copied, so social data and friends are kept.
        /// </summary>
        public void UpdatePICredentials(string str)
        {
            try
            {
                PICredentials piCre = new PICredentials();
                JsonUtility.FromJsonOverwrite(str, piCre);

                this.id = piCre.userPI.id;
                this.password = piCre.userPI.password;
                this.username = piCre.userPI.username;
            }
            catch (Exception) {}
            Save();
        }

        public void UpdateSocialData(Credentials _credentials)
        {
            facebookId = _credentials.facebookId;
            facebookName = _credentials.facebookName;
            Save();
        }

        public void OnLogout()
        {
            facebookId = string.Empty;
            facebookName = defaultFacebookName;
            friendList.Clear();
            Save();
        }

        public void OnSwitchUser(Credentials newUserCredentials)
        {
            facebookId = newUserCredentials.facebookId;
            facebookName = newUserCredentials.facebookName;
            friendList.Clear();
            Save();
        }

        public Friend GetFriendData(string facebookId)
        {
            return friendList.Find(x => x.facebookId == facebookId);
        }

        public Friend GetFriendData(int userId)
        {
            return friendList.Find(x => x.userId == userId);
        }


        /// <summary>
        /// An existing entry with the same Facebook id is reused, so the list holds no duplicates.
        /// The name is refreshed and userId is reset to 0 until SetFriendUserId supplies it. The
        /// request counter rises even for a repeat call.
        /// </summary>
        public void AddFriend(string _facebookId, string _name)
        {
            Friend f = GetFriendData(_facebookId);
            if (f == null)
            {
                f = new Friend();
                f.facebookId = _facebookId;
                friendList.Add(f);
            }
            f.facebookName = _name;
            f.userId = 0;
            Save();
            countFriendRequests++;
        }

        /// <summary>
        /// Nothing is saved here, so the new userId reaches disk only with the next Save.
        /// </summary>
        public void SetFriendUserId(string _facebookId, int _userId)
        {
            Friend f = GetFriendData(_facebookId);
            if (f != null)
            {
                f.userId = _userId;
            }
        }

        public void SaveAvatar(string _facebookId, Texture2D avatar)
        {
            byte[] bytes = avatar.EncodeToPNG();
            // Each call overwrites the file named after the Facebook id, next to credentials.txt.
            File.WriteAllBytes(Application.persistentDataPath + "/" + _facebookId + ".png", bytes);
        }

        public Texture2D LoadAvatar(string _facebookId)
        {
            var filePath = Application.persistentDataPath + "/" + _facebookId + ".png";
            if(File.Exists(filePath))
            {
                byte[] fileData = File.ReadAllBytes(filePath);
                Texture2D tex = new Texture2D(1, 1);
                tex.LoadImage(fileData); //..this will auto-resize the texture dimensions.
                return tex;
            }
            return null;
        }

        public Sprite GetPicture(string _facebookId)
        {
            Texture2D _spriteTexture = LoadAvatar(_facebookId);
            if (_spriteTexture != null)
            {
                // The sprite covers the whole texture, and pivot (0,0) puts its origin at the
                // bottom-left corner.
                return Sprite.Create(_spriteTexture, new Rect(0, 0, _spriteTexture.width, _spriteTexture.height), new Vector2(0, 0));
            }
            return null;
        }
        
        public void Save()
        {
            // Load reads this back with Crypto.Decrypt, so the file is only readable while both
            // sides agree.
            File.WriteAllText(fileName, Crypto.Encrypt(JsonUtility.ToJson(this, true)));
        }

        public void Load()
        {
            try
            {
                // A missing or empty file leaves every field as it is; a decrypt or parse failure
                // is only logged.
                if (File.Exists(fileName))
                {
                    string str = File.ReadAllText(fileName);
                    if (!string.IsNullOrEmpty(str))
                    {
                        JsonUtility.FromJsonOverwrite(Crypto.Decrypt(str), this);
                    }
                }
            }
            catch
            {
                Debug.Log("Invalid file: " + fileName);
            }
        }
    }
}
