/*
 * Holds the signed-in player's account and server-backed state in one scene object, and issues the
 * network requests that fill it. Awake makes the first instance the static Instance. InitUser then
 * loads stored credentials and either registers a new account or hands the credentials to the
 * RequestManager given by SetManager, and InitData resets inventory and progress before starting
 * the data requests, or loading fake data in study-group mode. Each request gets callbacks that
 * parse its payload into an owned container such as Inventory, UserData or UserGameSettings. When
 * a Facebook id is linked, the account it matches is staged in temp_credentials, copied into
 * user_credentials by ResetLocalData, and the scene is reloaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using MelmeVio.Data;
using UnityEngine.SceneManagement;

namespace MelmeVio.User
{
    /// <summary>
    /// Only one live copy is kept: a later copy removes itself in Awake, so other code reaches the
    /// player through Instance.
    /// </summary>
    public class User : MonoBehaviour
    {
        /// <summary>
        /// Set only by the surviving instance in Awake, and cleared in OnDestroy only when the
        /// instance being destroyed is that same object.
        /// </summary>
        static User ms_instance;
        public static User Instance
        {
            get { return ms_instance; }
        }

        // Network
        private RequestManager manager;

        /// <summary>
        /// The active account. An id above zero marks a registered user, both in InitUser and in
        /// the registration callbacks.
        /// </summary>
        Credentials user_credentials = new Credentials();
        Inventory user_inventory = new Inventory();
		UserData userData = new UserData();
        UserGameSettings userGameSettings = new UserGameSettings();
        AvailableGifts availableGifts = new AvailableGifts();
        StarterPack starterPack = new StarterPack();
        ShopInventory user_shop_inventory = new ShopInventory();

        [HideInInspector]
        public DateTime nextDailyLoginDate;
        /// <summary>
        /// These two events are the OK and CANCEL actions of the account-switch popup. Their
        /// listeners are added in Awake and removed in OnDestroy.
        /// </summary>
        UnityEvent onUserCancelAccountSwitch = new UnityEvent();
        UnityEvent onUserAccountSwitch = new UnityEvent();
        BattleProgress user_progress = new BattleProgress();

        public Credentials GetUserCredentials {
            get { return user_credentials; }
        }

        public Inventory GetInventory {
            get { return user_inventory; }
        }

        public UserGameSettings GetUserGameSettings {
            get { return userGameSettings; }
        }

        public ShopInventory GetShopInventory {
            get { return user_shop_inventory; }
        }

        public BattleProgress GetUserProgress {
            get { return user_progress; }
        }

        /// <summary>
        /// Staging area for an account switch. CheckSocialUserDelegate and
        /// RegisterSocialUserDelegate fill it, ResetLocalData copies its id and password into
        /// user_credentials, and cancelling or ResetProgress replace it with an empty Credentials.
        /// </summary>
        public Credentials temp_credentials = new Credentials();

		UserDailyLoginSettings userDailyLoginSettings = new UserDailyLoginSettings();
        public UserDailyLoginSettings GetUserDailyLoginSettings {
            get { return userDailyLoginSettings; }
        }

        UserQuestsCollection userQuestsCollection = new UserQuestsCollection();
        public UserQuestsCollection GetUserQuestsCollection {
            get { return userQuestsCollection; }
        }

        #region [Interfaces]

        // Name

        public string Name {
            // Falls back to an empty string when no username is stored, so callers never receive
            // null.
            get { return user_credentials.username != null ? user_credentials.username : string.Empty; }
            set {
                user_credentials.username = value;
                // Each assignment is persisted at once through Credentials.Save rather than
                // waiting for a later save.
                user_credentials.Save();
            }
        }

        // Level
        public int Level {
            // Level, XP and AvatarId live in the inventory. These properties only pass reads and
            // writes through to it.
            get { return user_inventory.CurrentLevel; }
            set { user_inventory.CurrentLevel = value; }
        }

        // XP
        public int XP {
            get { return user_inventory.CurrentXp; }
            set { user_inventory.CurrentXp = value; }
        }

        public int AvatarId {
            get {
                return user_inventory.AvatarId;
            }
            set {
                user_inventory.AvatarId = value;
            }
        }

        // Score
        public int Score {
            get { return 0; }
        }

        /// <summary>
        /// Each read builds a new ResourceProductAsset from defaultAvatarPath and loads it again.
        /// The as-cast yields null when the loaded object is not a ProductAsset.
        /// </summary>
        public ProductAsset defaultAvatar {
            get {
                ResourceProductAsset resourceAsset = new ResourceProductAsset {
                    path = defaultAvatarPath
                };
                return resourceAsset.AcquireScriptableObject() as ProductAsset;
            }
        }

        /// <summary>
        /// A public field, so Unity serializes it and it can be set in the Inspector. It is used
        /// only by defaultAvatar.
        /// </summary>
        public string defaultAvatarPath;

        /// <summary>
        /// Stays -1 until SetRandomAvatarForOpponentPVP picks an entry from the avatars table.
        /// </summary>
        int pvpOpponentAvatarId = -1;
        public int PvpOpponentAvatarId {
            get { return pvpOpponentAvatarId; }
            set { pvpOpponentAvatarId = value; }
        }

        /// <summary>
        /// The default avatar is used only when the server part is disabled and no product matches.
        /// With the server enabled, a missing product is returned as null.
        /// </summary>
        public ProductAsset AvatarProduct {
            get {
                ProductAsset curr = GetAvatarProduct(AvatarId);
                if (!SystemSettings.EnableServerPart && curr == null) {
                    return defaultAvatar;
                }
                return curr;
            }
        }

        public ProductAsset AvatarProductOpponent {
            get {
                ProductAsset curr = GetAvatarProduct(PvpOpponentAvatarId);
                if (!SystemSettings.EnableServerPart && curr == null) {
                    return defaultAvatar;
                }
                return curr;
            }
        }

        /// <summary>
        /// Two-step lookup: the avatars table maps the id to a resource path, and that path is then
        /// used as the product id in the LevelManager's products asset.
        /// </summary>
        public ProductAsset GetAvatarProduct(int avatarId) {
            string productRes = MelmeVio.Data.StaticDataManager.Instance.GetAvatarsTableData.GetResourcePathForProduct(avatarId);
            ProductAsset product = LevelManager.Instance.productsAsset.FindProductById(productRes);

            return product;
        }

        /// <summary>
        /// The result comes from the XP levels table for the current Level and XP pair. No progress
        /// value is stored here.
        /// </summary>
        public float LevelProgress {
            get {
                return MelmeVio.Data.StaticDataManager.Instance.GetXpLevelsTableData.GetLevelProgressionForXp(Level, XP);
            }
        }

        #endregion

        #region [Init]
        /// <summary>
        /// Listeners are added only by the instance that becomes Instance, so a duplicate never
        /// wires popup events.
        /// </summary>
        void Awake()
        {
            if (ms_instance == null)
            {
                ms_instance = this;

                // Events
                onUserCancelAccountSwitch.AddListener(OnUserCancelAccountSwitch);
                onUserAccountSwitch.AddListener(OnUserAccountSwitch);
            }
            else
            {
                // Destroys only this component. The GameObject it sits on stays in the scene.
                DestroyImmediate(this);
            }
        }

        void OnDestroy()
        {
			// The reference check keeps a duplicate, removed in Awake, from clearing the static
			// Instance that the live object still owns.
			if (object.ReferenceEquals(ms_instance, this))
            {
                // Events

                onUserCancelAccountSwitch.RemoveListener(OnUserCancelAccountSwitch);
                onUserAccountSwitch.RemoveListener(OnUserAccountSwitch);

                ms_instance = null;
            }
        }

        #endregion

        #region [Function(Public)]
        /// <summary>
        /// Becomes true in InitUser when stored credentials have an id above zero or fake mode is
        /// on, and also in InitUserDelegate after the initialization request answers.
        /// </summary>
        bool hasUser = false;

        public bool HasUser() {
            return hasUser;
        }

        /// <summary>
        /// Both flags are also set by the error handlers, so this returns true after a failed
        /// download as well as a successful one.
        /// </summary>
        public bool HasData()
        {
            bool hasData = true;
            hasData &= user_inventory.downloadFinished;
            hasData &= userGameSettings.downloadFinished;

            return hasData;
        }
        
        public bool HasBattleProgressDownload
        {
            get { return user_progress.HasDownload; }
        }

        public bool HasUserShopInventory {
            get { return user_shop_inventory.HasUserShopData; }
        }

        /// <summary>
        /// Must be called before InitUser or any other request method, since every request is built
        /// with and sent through this manager.
        /// </summary>
        public void SetManager(RequestManager man)
        {
            manager = man;
        }

        /// <summary>
        /// Example: a stored id of 0 with bRegister true starts RegisterUser, while a stored id of
        /// 42 just passes the credentials to the manager. Fake mode forces id 1 and never touches
        /// the manager.
        /// </summary>
        public void InitUser(bool bRegister){
            user_credentials.Load();
            hasUser = user_credentials.id > 0;

            if (SystemSettings.Instance.fakeServerForStudyGroup) {
                user_credentials.id = 1;
                hasUser = true;
            } else if (bRegister && !HasUser ()) {
                RegisterUser();
            } else if(hasUser) {
                manager.SetCredentials(user_credentials);
            }
        }

        /// <summary>
        /// Inventory and progress are cleared first so values from a previous account or session do
        /// not mix with fresh data. The server requests below are issued one after another without
        /// waiting on each other.
        /// </summary>
        public void InitData()
        {
            user_inventory.Reset();
            user_progress.Clear();

            if (SystemSettings.Instance.fakeServerForStudyGroup) {
                user_inventory.FakeInit();
                user_progress.FakeInit();
                userGameSettings.FakeInit();
            } else {
                GetUserInventoryFromServer();

                GetUserDataFromServer();

                GetServerGifts();

                GetUserEnergies();

                GetUserGameSettingsFromServer();

                // Records the current server time; nothing in this class reads the value back.
                nextDailyLoginDate = MelmeVio.Time.ServerTime.Instance.GetServerTime();
            }
        }

        /// <summary>
        /// The request is sent without an Init call, so it uses RequestUser's own default method
        /// and body.
        /// </summary>
        void RegisterUser()
        {
            RequestUser request = new RequestUser(manager, false);
            request.SetCallbacks(RegisterUserDelegate);

            manager.MakeRequest(request);
        }

        /// <summary>
        /// The payload is parsed into user_credentials first. Only when that yields an id above
        /// zero are the credentials given to the manager and the initialization request sent;
        /// otherwise hasUser stays false.
        /// </summary>
        void RegisterUserDelegate(RequestBase request)
        {
            string payload = request.GetResponsePayload();
            user_credentials.UpdatePICredentials(payload);
            if (user_credentials.id > 0)
            {
                manager.SetCredentials(user_credentials);
                InitializeUser();
            }
        }

        /// <summary>
        /// The value passed in is sent as the facebookToken of a GET, which asks the server for
        /// accounts already linked to it.
        /// </summary>
        public void CheckUserWithFacebookId(string facebookId)
        {
            RequestUser.HelperSocial helper = new RequestUser.HelperSocial();
            helper.facebookToken = facebookId;

            RequestUser request = new RequestUser(manager, false);
            request.Init(RequestBase.MethodEnum.get, helper);
            request.SetCallbacks(CheckSocialUserDelegate);

            manager.MakeRequest(request);
        }

        /// <summary>
        /// Outcome by case. If the current account has no Facebook id: no match links the id to
        /// this account, a match on this same id is logged, and another account raises the confirm
        /// popup. If it already has one: no match creates a new social account, a match on the same
        /// id does nothing, and a different account switches at once without asking.
        /// </summary>
        void CheckSocialUserDelegate(RequestBase request)
        {
            string payload = request.GetResponsePayload();
            CredentialsHelper credentialsHelper = new CredentialsHelper();
            if (payload != null)
            {
                try
                {
                    if (payload.Length > 0)
                    {
                        // Unity's JsonUtility cannot parse a top-level JSON array, so the array
                        // payload is wrapped in an object under a "collection" key that matches
                        // the helper's field.
                        payload = "{\"collection\": " + payload + "}";
                        UserShopCollection shopItemsColl = new UserShopCollection();

                        JsonUtility.FromJsonOverwrite(payload, credentialsHelper);
                    }
                } catch (Exception e) {
                    // A parse failure is only logged, and execution continues with whatever the
                    // helper holds.
                    Debug.LogException(e);
                }

                if (credentialsHelper.collection.Count > 0)
                {
                    // Only the first match is used; its id and password become the candidate
                    // for a switch.
                    temp_credentials.id = credentialsHelper.collection[0].id;
                    temp_credentials.password = credentialsHelper.collection[0].password;
                }
            }
            // Every branch below saves the social profile from temp_credentials.
            temp_credentials.facebookId = SocialManager.Instance.facebookId;
            temp_credentials.facebookName = SocialManager.Instance.facebookName;

            // A null id and an empty id are both treated as "not yet linked to Facebook".
            if (user_credentials.facebookId == null || user_credentials.facebookId == string.Empty)
            {
                if (credentialsHelper.collection.Count == 0)
                {
                    RequestUser.Helper helperCredentials = new RequestUser.Helper();
                    helperCredentials.facebookToken = SocialManager.Instance.facebookId;
                    // The current account's id is passed so RegisterSocialUser takes the PUT path
                    // that attaches the Facebook token to it. An id of 0 would send it to the POST
                    // path instead.
                    helperCredentials.id = user_credentials.id;

                    RegisterSocialUser(helperCredentials);
                }
                else if (credentialsHelper.collection.Count > 0 && credentialsHelper.collection[0].id == user_credentials.id)
                {
                    Debug.LogException(new Exception("Unhandled exception!"));
                }
                else
                {
                    // The popup's buttons raise onUserAccountSwitch or onUserCancelAccountSwitch.
                    // The candidate account stays in temp_credentials until one of them is
                    // pressed.
                    WindowManager.Instance.ShowGenericPopup(
                        new GenericPopupContext(GenericPopupLayoutEnum.TWO_BUTTONS,
                                                "The facebook id is already linked to another account. Do you want to login with that account? You will lose all the progress on your current user.",
                                                new List<GenericPopupButton>() {
                                                    new GenericPopupButton(
                                                        "OK",
                                                        onUserAccountSwitch
                                                    ),
                                                    new GenericPopupButton(
                                                        "CANCEL",
                                                        onUserCancelAccountSwitch
                                                    )
                                                },
                                                true));
                }
            }
            else
            {
                if (credentialsHelper.collection.Count == 0)
                {
                    RequestUser.Helper helperCredentials = new RequestUser.Helper();
                    helperCredentials.facebookToken = SocialManager.Instance.facebookId;
                    // An id of 0 makes RegisterSocialUser post a new social account instead of
                    // updating the current one.
                    helperCredentials.id = 0;
                    RegisterSocialUser(helperCredentials);
                }
                else if (credentialsHelper.collection.Count > 0 && credentialsHelper.collection[0].id == user_credentials.id)
                {

                }
                else
                {
                    // The switch happens here without the confirmation popup used in the unlinked
                    // branch.
                    OnUserAccountSwitch();
                }
            }
        }

        /// <summary>
        /// An id of 0 posts only the token and is handled by RegisterSocialUserDelegate. Any other
        /// id sends the whole helper with PUT to that account and is handled by
        /// UpdateSocialUserDelegate.
        /// </summary>
        void RegisterSocialUser(RequestUser.Helper _info)
        {
            if (_info.id == 0)
            {
                RequestUser.HelperSocial helperSocial = new RequestUser.HelperSocial();
                helperSocial.facebookToken = _info.facebookToken;

                RequestUser request = new RequestUser(manager, false);
                request.Init(RequestBase.MethodEnum.post, helperSocial);
                request.SetCallbacks(RegisterSocialUserDelegate);

                manager.MakeRequest(request);
            }
            else
            {
                RequestUser request = new RequestUser(manager, true);
                request.Init(RequestBase.MethodEnum.put, _info);
                request.SetCallbacks(UpdateSocialUserDelegate);

                manager.MakeRequest(request);
            }
        }

        /// <summary>
        /// The server payload sets the new id and password first, and the Facebook profile staged
        /// in temp_credentials is copied over it. Mirroring the new id and password back into
        /// temp_credentials matters because ResetProgress calls ResetLocalData, which copies them
        /// into user_credentials. Without that copy the new account would be replaced by whatever
        /// temp_credentials held. ResetProgress runs even when the id is not above zero.
        /// </summary>
        void RegisterSocialUserDelegate(RequestBase request)
        {
            string payload = request.GetResponsePayload();
            user_credentials.UpdateCredentials(payload);
            user_credentials.facebookId = temp_credentials.facebookId;
            user_credentials.facebookName = temp_credentials.facebookName;
            temp_credentials.id = user_credentials.id;
            temp_credentials.password = user_credentials.password;
            if (user_credentials.id > 0)
            {
                manager.SetCredentials(user_credentials);
                InitializeUser();
            }
            ResetProgress();
        }

        /// <summary>
        /// Only the social fields are copied, from the staged temp_credentials; the response is not
        /// applied.
        /// </summary>
        void UpdateSocialUserDelegate(RequestBase request)
        {
            string payload = request.GetResponsePayload();
            user_credentials.UpdateSocialData(temp_credentials);
        }

        /// <summary>
        /// Dropping the staged account means a later ResetLocalData copies empty credentials rather
        /// than the declined ones.
        /// </summary>
        void OnUserCancelAccountSwitch()
        {
            temp_credentials = new Credentials();
        }

        /// <summary>
        /// Order matters. The manager is switched first, then ResetProgress moves the staged id and
        /// password into user_credentials and wipes local stores, and last the active scene is
        /// reloaded so everything starts again under the new account.
        /// </summary>
        void OnUserAccountSwitch()
        {
            manager.SetCredentials(temp_credentials);
            ResetProgress();
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }

        public void ResetProgress() {
            Debug.Log("MelmeVio - RESERT_PROGRESS");
            // ResetLocalData keeps the account in temp_credentials (none after a plain reset), so
            // temp_credentials is cleared only afterwards.
            Instance.ResetLocalData();
            temp_credentials = new Credentials();
            NewObjectManager.Delete();
            LocalSettings.Delete();
            // Removes every PlayerPrefs key in the application, not only the ones this class
            // writes.
            PlayerPrefs.DeleteAll();
            SerializationManager.ResetData();
        }

        /// <summary>
        /// The callback sets hasUser to true whenever it fires, without reading the payload.
        /// </summary>
        void InitializeUser()
        {
            RequestInitializeUser request = new RequestInitializeUser(manager);
            request.SetCallbacks(InitUserDelegate);

            manager.MakeRequest(request);
        }

        void InitUserDelegate(RequestBase request)
        {
            hasUser = true;
        }

        /// <summary>
        /// lastUserGetShopAvailable is stamped with server time when the request is sent, not when
        /// the answer arrives. The caller's delegate is captured in the closure and runs after the
        /// payload is stored.
        /// </summary>
        public void GetUserShopInventory(Action shopResponseDelegate, bool showConnectingFeedback)
        {
            RequestUserShopBundlesAvailable request = new RequestUserShopBundlesAvailable(manager);
            request.SetCallbacks(
                (RequestBase r) =>
                {
                    ShopInventoryReceivedDelegate(r, shopResponseDelegate);
                }
            );
            request.showConnectingFeedback = showConnectingFeedback;
            manager.MakeRequest(request);
            DateTime serverTime = MelmeVio.Time.ServerTime.Instance.GetServerTime();
            lastUserGetShopAvailable = serverTime;
        }

        void ShopInventoryReceivedDelegate(RequestBase request, Action shopResponseDelegate)
        {
            string payload = request.GetResponsePayload();
            user_shop_inventory.OnReceivedUserShopInventory(payload);
            // Called without a null check, so a non-null delegate must be passed.
            shopResponseDelegate();
        }

        public void LoadUserFakeShopInventory()
        {
            user_shop_inventory.LoadFakeData();
        }

        /// <summary>
        /// A single slot shared by all inventory requests. A second refresh started before the
        /// first answer replaces the stored delegate, and InitData's request uses whatever delegate
        /// is stored at that time.
        /// </summary>
        Action opFinishedDelegate;


        /// <summary>
        /// Holds DateTime's default value until the first shop request is sent.
        /// </summary>
        public DateTime lastUserGetShopAvailable = new DateTime();

        /// <summary>
        /// The inventory is reset before the fetch, so its downloadFinished flag reflects this new
        /// request.
        /// </summary>
        public void MakeRequestRefreshUserInvetory(Action del = null) {
            opFinishedDelegate = del;
            user_inventory.Reset();
            GetUserInventoryFromServer();
        }

        void GetUserInventoryFromServer()
        {
            RequestUserInventory inventoryData = new RequestUserInventory(manager);
            inventoryData.SetCallbacks(InventoryReceivedDelegate, OnInventoryError);
            manager.MakeRequest(inventoryData);

        }

        /// <summary>
        /// The stored delegate runs at most once and is then cleared, so a later plain fetch does
        /// not call it again.
        /// </summary>
        void InventoryReceivedDelegate(RequestBase request)
        {
            string payload = request.GetResponsePayload();
            user_inventory.OnReceivedUserInventory(payload);

            if (opFinishedDelegate != null) {
                opFinishedDelegate.Invoke();
                opFinishedDelegate = null;
            }
        }

        /// <summary>
        /// Marking the download as finished with an error lets HasData report true. The pending
        /// delegate is dropped without being called.
        /// </summary>
        private void OnInventoryError(RequestBase _request)
        {
            user_inventory.downloadFinished = true;
            user_inventory.hadDownloadError = true;
            opFinishedDelegate = null;
        }

        /// <summary>
        /// Looks only at the decks held by CardMetaManager, not at the default deck id stored in
        /// userData.
        /// </summary>
        public bool HasDefaultDeck()
        {
            return CardMetaManager.Instance.customDecks.Count > 0;
        }

        /// <summary>
        /// Example: with no default id set and custom decks whose first id is 7, the default
        /// becomes 7 and that deck is returned. With no decks it throws. If the server record has
        /// not been loaded yet (resource id -1), a fetch is started, but the deck is still chosen
        /// from local data right away.
        /// </summary>
        public Deck GetDefaultDeck()
        {
			if (userData.GetDefaultDeckId() == UserData.INVALID_ENTRY)
            {
                if (CardMetaManager.Instance.customDecks.Count == 0)
                    throw new InvalidOperationException("Cannot retrieve default deck when user has no decks");

                // We should attempt to ask the server for user data and then as a fallback hope to have a deck in the list
                // of decks that we already have
                userData.SetDefaultDeckId(CardMetaManager.Instance.customDecks[0].id);
            }
			if (userData.GetResourceId() ==  UserData.INVALID_ENTRY )
            {
                GetUserDataFromServer();
            }

			Deck deck = CardMetaManager.Instance.FindCustomDeck(userData.GetDefaultDeckId());
			// FindCustomDeck's miss is recognised by a returned deck whose id equals
			// INVALID_ENTRY, and that case throws.
			if (deck.id == UserData.INVALID_ENTRY )
            {
				throw new InvalidOperationException("Cannot retrieve default deck for id:" + userData.GetDefaultDeckId());
            }

            return deck;
        }

        /// <summary>
        /// Nothing is sent when the deck is already the default. Otherwise the record is created
        /// with POST while the server id is unknown, and updated with PUT once it is known.
        /// </summary>
        public void SetDefaultDeck(Deck _deck)
        {
            if(userData.GetDefaultDeckId() != _deck.id)
            {
                userData.SetDefaultDeckId(_deck.id);

				if(userData.GetResourceId() == UserData.INVALID_ENTRY )
                {
                    SetUserDataToServer(RequestBase.MethodEnum.post);
                }
				else 
                {
                    SetUserDataToServer(RequestBase.MethodEnum.put);
                }
            }
        }

        /// <summary>
        /// No callbacks are attached, so the server's answer does not update userData, including
        /// its resource id after a POST.
        /// </summary>
        void SetUserDataToServer(RequestBase.MethodEnum _type)
        {
            RequestUserData request = new RequestUserData(manager, _type, userData);
            manager.MakeRequest(request);
        }

        /// <summary>
        /// Both callbacks are optional. On success the payload is stored before _onSucces runs, and
        /// on error nothing local changes.
        /// </summary>
        public void GetUserDataFromServer(Action _onSucces = null, Action _onError = null)
        {
            RequestUserData request = new RequestUserData(manager, RequestBase.MethodEnum.get, null);
            request.SetCallbacks((RequestBase r) => {
                UserDataReceivedDelegate(r);
                if (_onSucces != null)
                    _onSucces();
            },
            (RequestBase r) => {
                if (_onError != null)
                    _onError();
            });

            manager.MakeRequest(request);
        }

        void UserDataReceivedDelegate(RequestBase request)
        {
            string payload = request.GetResponsePayload();

            // An empty array means the server has no record yet. If the user owns decks, one is
            // chosen as default when none is set, and the record is created with POST.
            if (payload == "[]")
            {
                if(HasDefaultDeck())
                {
					if (userData.GetDefaultDeckId() == UserData.INVALID_ENTRY)
                    {
                        GetDefaultDeck();
                    }
                    SetUserDataToServer(RequestBase.MethodEnum.post);
                }
            }
            else
            {
                // Any other payload replaces the local record, including the default deck id.
                userData.FromPayload(payload);
            }
        }

        public int GetBattleIncentiveCount()
        {
            return userData.GetBattleIncentiveCount();
        }

        public List<BattleIncentive> GetAvailableBattleIncentives()
        {
            return userData.GetAvailableBattleIncentives();
        }

        public GachaGift GetCurrentGifts() {
            return availableGifts.GetGift();
        }

        /// <summary>
        /// Only a success callback is attached, so a failure leaves the previous gifts in place and
        /// _onSuccess is never called.
        /// </summary>
        public void GetServerGifts(Action _onSuccess = null) {
            RequestGiftAvailable request = new RequestGiftAvailable(manager);

            request.SetCallbacks((RequestBase r) => {
                availableGifts.FromPayload(r.GetResponsePayload());
                if (_onSuccess != null)
                    _onSuccess();
            });
            manager.MakeRequest(request);
        }

        /// <summary>
        /// The success callback receives the claim flag parsed from the server's daily login state.
        /// </summary>
        public void GetUserDailyLogin(Action<bool> _onSuccess, Action _onError) {
            RequestUserGetDailyLogin request = new RequestUserGetDailyLogin(manager);
            request.SetCallbacks((RequestBase r) => {
                OnGetUserDailyLoginReceivedDelegate(r, _onSuccess);
            },
            _onError
            );
            manager.MakeRequest(request);
        }

        void OnGetUserDailyLoginReceivedDelegate(RequestBase request, Action<bool> onSuccess)
        {
            string payload = request.GetResponsePayload();
            bool claimed = userDailyLoginSettings.OnReceivedUserDailyLoginSettings(payload);
            if (onSuccess != null)
            {
                onSuccess(claimed);
            }
        }

        /// <summary>
        /// Uses the same request type as GetUserDailyLogin, switched to PUT with no body, to claim
        /// the day's product.
        /// </summary>
        public void ClaimDailyLoginProduct(Action<bool> _onSuccess, Action _onError) {
            RequestUserGetDailyLogin request = new RequestUserGetDailyLogin(manager);
            request.SetCallbacks((RequestBase r) => {
                OnClaimDailyLoginProductCallback(r, _onSuccess);
            },
            _onError
            );
            request.Init(RequestBase.MethodEnum.put, null);
            manager.MakeRequest(request);
        }

        /// <summary>
        /// claim stays false when the payload is null, empty or fails to parse, so the caller then
        /// sees an unclaimed result.
        /// </summary>
        void OnClaimDailyLoginProductCallback(RequestBase request, Action<bool> onSuccess)
        {
            string payload = request.GetResponsePayload();
            DailyLoginClaim dailyLogin = new DailyLoginClaim();
            if (payload != null)
            {
                try
                {
                    if (payload.Length > 0)
                    {
                        JsonUtility.FromJsonOverwrite(payload, dailyLogin);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            if (onSuccess != null)
            {
                onSuccess(dailyLogin.claim);
            }
        }

        /// <summary>
        /// The field name must match the "claim" key in the JSON, because JsonUtility maps fields
        /// by name.
        /// </summary>
        [Serializable]
        public class DailyLoginClaim {
            public bool claim;
        }

        [Serializable]
        public class QuestClaim
        {
            public bool claim;
        }

        public StarterPack GetStarterPackManager()
        {
            return starterPack;
        }

        /// <summary>
        /// No request is made from this class; the energy check is handed to UserEnergyManager.
        /// </summary>
        public void GetUserEnergies() {
            UserEnergyManager.Instance.CheckInfiniteEnery();
        }

        /// <summary>
        /// With the server part disabled, nothing is requested and the progress object keeps its
        /// current state.
        /// </summary>
        public void GetUserProgressFromServer()
        {
            if (SystemSettings.EnableServerPart)
            {
                RequestUserScenario userProgressData = new RequestUserScenario(manager);
                userProgressData.SetCallbacks(
                    UserProgressReceivedDelegate,
                    (RequestBase r) =>
                    {
                        user_progress.OnRequestError();
                    });
                manager.MakeRequest(userProgressData);
            }
        }

        void UserProgressReceivedDelegate(RequestBase request)
        {
            string payload = request.GetResponsePayload();

            user_progress.OnReceivedDataFromServer(payload);

            // The game-started statistics event is sent only after the progress payload has been
            // stored.
            Statistics.SendGameStartedEvent();
        }
        #endregion

        #region [User Game Settings]

        void GetUserGameSettingsFromServer(System.Action userGameSettingsDelegate = null)
        {
            // This local has the same name as the userGameSettings field and hides it within this
            // method. The callback method it calls writes to the field.
            RequestUserGameSettings userGameSettings = new RequestUserGameSettings(manager);
            userGameSettings.SetCallbacks(
                    (RequestBase r) =>
                    {
                        UserGameSettingsReceivedDelegate(r, userGameSettingsDelegate);
                    },
                    OnUserGameSettingsError
                );
            manager.MakeRequest(userGameSettings);
        } 

        /// <summary>
        /// PUT is chosen when the property is already in the local dictionary, POST otherwise.
        /// Example: the first save of "audio" posts it, and the returned id and value are stored
        /// under "audio", so the next save of "audio" uses PUT.
        /// </summary>
        public void SendUserGameSettingsToServer(RequestUserGameSettings.HelperUpdate payload, System.Action onSuccess)
        {
            RequestUserGameSettings request = new RequestUserGameSettings(manager);
            request.SetCallbacks((RequestBase r) => {
                RequestUserGameSettings.Helper newValue = JsonUtility.FromJson<RequestUserGameSettings.Helper>(r.GetResponsePayload());
                UserGameSettingsValue settingsValue = new UserGameSettingsValue();
                settingsValue.id = newValue.id;
                settingsValue.propertyValue = newValue.propertyValue;

                // UserGameSettingsValue is a struct, so the entry is replaced as a whole instead
                // of edited in place.
                if (userGameSettings.Data.ContainsKey(newValue.property)) {
                    userGameSettings.Data[newValue.property] = settingsValue;
                } else {
                    userGameSettings.Data.Add(newValue.property, settingsValue);
                }

                if (onSuccess != null)
                    onSuccess();
            });

            bool hasKey = userGameSettings.Data.ContainsKey(payload.property); 
            request.Init(hasKey? RequestBase.MethodEnum.put : RequestBase.MethodEnum.post , payload);
            manager.MakeRequest(request);
        }

        void UserGameSettingsReceivedDelegate(RequestBase request, System.Action userGameSettingsDelegate)
        {
            // The flag is set before parsing, so HasData turns true even if parsing the payload
            // fails.
            userGameSettings.downloadFinished = true;
            string payload = request.GetResponsePayload();
            userGameSettings.OnReceivedUserGameSettings(payload);

            if (userGameSettingsDelegate != null)
            {
                userGameSettingsDelegate();
                userGameSettingsDelegate = null;
            }
        }

        void OnUserGameSettingsError(RequestBase _request)
        {
            // Setting the flag on error keeps callers of HasData from waiting on a request that
            // failed.
            userGameSettings.downloadFinished = true;
        }
        #endregion

        #region [Utility]
        public void ResetLocalData() {
            // The switched-to id and password are copied before OnSwitchUser, and the local
            // inventory and progress are dropped.
            user_credentials.id = temp_credentials.id;
            user_credentials.password = temp_credentials.password;
            user_credentials.OnSwitchUser(temp_credentials);
            user_inventory.DeleteFromLocal();
            user_progress.Clear();
        }

        /// <summary>
        /// Random.Range with int arguments excludes the maximum, so the index runs from 0 to
        /// count-1. With an empty table the opponent avatar id is left unchanged.
        /// </summary>
        public void SetRandomAvatarForOpponentPVP() {

            int charactersCount = StaticDataManager.Instance.GetAvatarsTableData.Data.collection.Count;
            if (charactersCount > 0) {

                int r = UnityEngine.Random.Range(0, charactersCount);
                ServerProduct data = StaticDataManager.Instance.GetAvatarsTableData.Data.collection[r];
                PvpOpponentAvatarId = data.id;
            }
        }

        /// <summary>
        /// True only when the owned count plus the reward count is below 2. Example: owning 1 and
        /// adding 1 gives 2, which returns false.
        /// </summary>
        bool CheckCanAddDeckCard(Reward rw) {
            int currentEntityCount = user_inventory.card_inventory.GetEntityAmount((rw.obj as CardAsset).id);
            return currentEntityCount + rw.count < 2;
        }
        #endregion

        /// <summary>
        /// questsReceived is cleared before sending and set again only on success, so after an
        /// error it stays false.
        /// </summary>
        public void GetUserQuests(Action _onSuccess, Action _onError) {
            QuestsManager.Instance.questsReceived = false;
            RequestUserQuests request = new RequestUserQuests(manager);

            request.SetCallbacks((RequestBase r) => {
                OnGetUserQuestsReceivedDelegate(r, _onSuccess);
            },
            _onError
            );
            manager.MakeRequest(request);
        }

        void OnGetUserQuestsReceivedDelegate(RequestBase request, Action onSuccess) {
            string payload = request.GetResponsePayload();
            userQuestsCollection.OnReceivedUserQuests(payload);
            QuestsManager.Instance.questsReceived = true;
            if (onSuccess != null) {
                onSuccess();
            }
        }

        public void LoadUserFakeQuestsInventory() {
            userQuestsCollection.Load();
        }

        /// <summary>
        /// The completed-quest counter is lowered when the request is sent, not in the callback.
        /// </summary>
        public void ClaimQuest(int rewardId, Action<bool> _onSuccess, Action _onError = null) {
            RequestUserQuests request = new RequestUserQuests(manager);
            RequestUserQuests.HelperUpdate helper = new RequestUserQuests.HelperUpdate { id = rewardId };
            request.SetCallbacks((RequestBase r) => {
                OnClaimQuestCallback(r, _onSuccess);
            },
            _onError
            );
            request.Init(RequestBase.MethodEnum.put, helper);
            manager.MakeRequest(request);
            GetUserQuestsCollection.nbOfCompletedQuests = GetUserQuestsCollection.nbOfCompletedQuests - 1;
        }

        /// <summary>
        /// The callback reports true whenever it runs; the payload is not inspected.
        /// </summary>
        void OnClaimQuestCallback(RequestBase request, Action<bool> onSuccess) {
            string payload = request.GetResponsePayload();
            if (onSuccess != null)
            {
                onSuccess(true);
            }
        }
    }

    /// <summary>
    /// The field names mirror the server's JSON keys, since JsonUtility maps fields by name.
    /// </summary>
    [Serializable]
    public class UserDailyLoginSettingsData {
        public int dailySetId;
        public int currentDay;
        public int missedDays;

        public bool claim;
        public bool claimAvailable;

        public bool debug;

        // This information is better left for a custom class
        [SerializeField]
        string firstClaimDate;
        /// <summary>
        /// Cache for the parsed date. It is not serialized, so it starts null and is filled on the
        /// first read of FirstClaimDate.
        /// </summary>
        DateTime? firstClaimDateConverted = null; 
        public DateTime FirstClaimDate{
            get {
                if (firstClaimDateConverted == null) {
                    DateTime tempTime;
                    // An unparsable or missing date string becomes DateTime.MinValue, and that
                    // value is cached like a real date.
                    if (!MelmeVio.Time.ServerTime.ParseServerTime (firstClaimDate, out tempTime)) {
                        firstClaimDateConverted = DateTime.MinValue;
                    } else {
                        firstClaimDateConverted = tempTime;
                    }
                }
                return (DateTime)firstClaimDateConverted;
            }

        }
    }

    public class UserDailyLoginSettings
    {
        public UserDailyLoginSettingsData userDailyLogin;

        /// <summary>
        /// An empty string returns false and keeps the previous data. Any other string replaces
        /// userDailyLogin with a fresh object even when parsing fails, and claim then reads false.
        /// </summary>
        public bool OnReceivedUserDailyLoginSettings(string str)
        {
            if(str != string.Empty) {
                UserDailyLoginSettingsData userDailyLoginSettings = new UserDailyLoginSettingsData();
                try
                {
                    JsonUtility.FromJsonOverwrite(str, userDailyLoginSettings);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                this.userDailyLogin = userDailyLoginSettings;
                return this.userDailyLogin.claim;
            }
            return false;
        }
    }

    [Serializable]
    public class BattleIncentive
    {
        public int id;
        public int count;
    }

    /// <summary>
    /// INVALID_ENTRY (-1) marks both a server record id and a default deck that have not been set
    /// yet.
    /// </summary>
    public class UserData
    {
        public const int INVALID_ENTRY = -1;

        /// <summary>
        /// Defaults to -1 ids, a zero incentive count and an empty list until FromPayload or Reset.
        /// </summary>
        private class Data
        {
            public int id;
            public int defaultDeck;
            public int battleIncentiveCount;
            public List<BattleIncentive> availableBattleIncentives;

            public Data()
            {
                id = INVALID_ENTRY;
                defaultDeck = INVALID_ENTRY;
                battleIncentiveCount = 0;
                availableBattleIncentives = new List<BattleIncentive>();
            }
        };

        Data data;

        public UserData()
        {
            data = new Data();
        }

  
        public int GetResourceId()
        {
            return data.id;
        }

        public int GetDefaultDeckId()
        {
            return data.defaultDeck;
        }

        public void SetDefaultDeckId(int _id)
        {
            data.defaultDeck = _id;
        }

        public int GetBattleIncentiveCount()
        {
            return data.battleIncentiveCount;
        }

        public List<BattleIncentive> GetAvailableBattleIncentives()
        {
            return data.availableBattleIncentives;
        }

        /// <summary>
        /// The payload must be a JSON array, parsed with SimpleJSON, and only its first element is
        /// read.
        /// </summary>
        public void FromPayload(string _payload)
        {
            var objs = GaltanoNativeIAP.SimpleJSON.JSON.Parse(_payload).AsArray;

            data.id = objs[0]["id"].AsInt;
            data.defaultDeck = objs[0]["defaultDeck"].AsInt;
            data.battleIncentiveCount = objs[0]["battleIncentiveCount"].AsInt;

            // The existing list is cleared and refilled in place, so a list returned earlier by
            // GetAvailableBattleIncentives sees the new entries.
            data.availableBattleIncentives.Clear();

            var available = new List<BattleIncentive>();
            var availableCollection = objs[0]["availableBattleIncentives"].AsArray;

            foreach (GaltanoNativeIAP.SimpleJSON.JSONNode item in availableCollection)
            {
                data.availableBattleIncentives.Add(new BattleIncentive {
                    id = item["id"].AsInt,
                    count = item["count"].AsInt
                });
            }
        }

        /// <summary>
        /// Replaces the whole record, so both ids go back to INVALID_ENTRY and any list handed out
        /// before no longer belongs to this object.
        /// </summary>
        public void Reset()
        {
            data = new Data();
        }

        /// <summary>
        /// Always writes defaultDeck. With _makeFull, four counters and a date field are added with
        /// fixed starting values. The JSON is produced by SimpleJSON's ToJSON(0).
        /// </summary>
        public string ToPayload(bool _makeFull = false)
        {
			var options = new GaltanoNativeIAP.SimpleJSON.JSONClass();
            options.Add("defaultDeck", new GaltanoNativeIAP.SimpleJSON.JSONData(data.defaultDeck));
          
            if (_makeFull)
            {
				options.Add("packsOpenedWithoutLegendary", new GaltanoNativeIAP.SimpleJSON.JSONData(0));
				options.Add("packsOpenedWithoutEpic", new GaltanoNativeIAP.SimpleJSON.JSONData(0));
				options.Add("freeGachaOpenCount", new GaltanoNativeIAP.SimpleJSON.JSONData(0));
				options.Add("freeGachaLastUsage", new GaltanoNativeIAP.SimpleJSON.JSONData("0000-01-01 00:00:00"));
            }

            return options.ToJSON(0);
        }
    }

    /// <summary>
    /// A value type: reading it from the dictionary gives a copy, so changes must be written back
    /// under the key.
    /// </summary>
    [Serializable]
    public struct UserGameSettingsValue {
        public int id;
        public string propertyValue;
        public UserGameSettingsValue(int _id, string _propValue) {
            id = _id;
            propertyValue = _propValue;
        }
    }
    public class UserGameSettings
    {
        public bool downloadFinished = false;

        protected Dictionary<string, UserGameSettingsValue> userGameSettings_dict = new Dictionary<string, UserGameSettingsValue>();

        public Dictionary<string, UserGameSettingsValue> Data {
            get { return userGameSettings_dict; }
        }

        public bool HasData()
        {
            return downloadFinished;
        }

        /// <summary>
        /// Returns null for an unknown key. Otherwise the stored string is parsed into T with
        /// JsonUtility.
        /// </summary>
        public T GetWithKey<T>(string key) where T : class
        {
            if (!userGameSettings_dict.TryGetValue(key, out UserGameSettingsValue prop2))
                return null;
            return JsonUtility.FromJson<T>(prop2.propertyValue);
        }

        /// <summary>
        /// An empty or null key fails the assert and sends nothing. Unknown keys are sent with id
        /// -1, and the send goes through User.Instance, so a live User object is needed.
        /// </summary>
        public void PutWithKey<T>(string key, T t, Action action) where T : class{
            
            if (string.IsNullOrEmpty(key))
            {
                Util.Assert(false);
                return ;
            }

            RequestUserGameSettings.HelperUpdate helper = new RequestUserGameSettings.HelperUpdate();
            helper.id = userGameSettings_dict.ContainsKey(key) ? userGameSettings_dict[key].id : -1;
            helper.property = key;
            helper.propertyValue = JsonUtility.ToJson(t);
            User.Instance.SendUserGameSettingsToServer(helper, action);
        }

        /// <summary>
        /// "[]" leaves the dictionary untouched. The dictionary is not cleared first, so
        /// Dictionary.Add throws ArgumentException if a property already present arrives again.
        /// </summary>
        public void OnReceivedUserGameSettings(string str)
        {
            if (str != "[]")
            {

                string payload = str.Replace("\\u0022", "\"");
                payload = "{\"collection\": " + payload + "}";

                RequestUserGameSettings.HelperEnvelope helper = new RequestUserGameSettings.HelperEnvelope();

                try
                {
                    JsonUtility.FromJsonOverwrite(payload, helper);

                } catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }

                foreach (RequestUserGameSettings.Helper el in helper.collection)
                {
                    userGameSettings_dict.Add(el.property, new UserGameSettingsValue(el.id, el.propertyValue));
                }
            }
            else{
            }
        }

        /// <summary>
        /// Only marks the download as finished; the settings dictionary stays empty.
        /// </summary>
        public void FakeInit()
        {
            downloadFinished = true;
        }
    }

    /// <summary>
    /// waitingForClaim starts true and missions starts as an empty list, so a fresh object has no
    /// null list.
    /// </summary>
    [Serializable]
    public class QuestsConfiguration
    {
        public int type;
        public string name;
        public long remaining;
        public int displayOrder;
        public bool waitingForClaim = true;
        public List<QuestsData> missions = new List<QuestsData>();
    }

    [Serializable]
    public class MissionTarget
    {
        public int target = 99;
        public int progress;
    }
}
