/*
 * Keeps the player's custom decks in a local SQLite database and in memory, and sends deck edits
 * to the server. LoadStaticDecks reads the Decks and DeckCardLink tables into customDecks.
 * GetDecksCallback then syncs the static table and the inventory and builds allGameDecks from the
 * asset's PlayerDecks plus customDecks. Most edit methods run a SQL script first and change the
 * in-memory Deck only if the script succeeds. usedDeckNames tracks the names already taken so that
 * generated names stay unique. CompleteEditDeck rewrites one deck's rows and uploads it, and
 * OnUpgradeCard runs it over every deck that held an upgraded card.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Data = MelmeVio.Data;
using User = MelmeVio.User;

public class CardMetaManager : GenericComponent, IManager
{
    /// <summary>
    /// Gets the static deck table through SyncClientAsset; its PlayerDecks feed allGameDecks and
    /// are searched by id in FindPlayableDeckByStaticId.
    /// </summary>
    public CardMetaAsset cardMetaAsset;
    private static CardMetaManager ms_instance;
    /// <summary>
    /// Decks loaded from the Decks table or created at runtime; each deck's id is its Decks row Id,
    /// which FindCustomDeck matches on.
    /// </summary>
    [NonSerialized]
    public List<Deck> customDecks = new List<Deck>();
    /// <summary>
    /// PlayerDecks followed by customDecks, filled by GetDecksCallback; AddDeckInInventory and
    /// AddEmptyDeck append to it without duplicates.
    /// </summary>
    [NonSerialized]
    public List<Deck> allGameDecks = new List<Deck>();

    /// <summary>
    /// Names already taken, filled from the database by LoadDeckHeads and by GetUnusedName, and
    /// freed by RemoveDeck(Deck) and ClearAllDecks.
    /// </summary>
    private List<string> usedDeckNames = new List<string>();

    public static CardMetaManager Instance
    {
        get
        {
            return ms_instance;
        }
    }

    /// <summary>
    /// Only the first instance registers itself; any later one destroys just this component, not
    /// its GameObject.
    /// </summary>
    void Awake()
    {
        if (ms_instance == null)
        {
            ms_instance = this;
        }
        else
        {
            DestroyImmediate(this);
        }
    }

    /// <summary>
    /// The reference check stops a destroyed duplicate from clearing the live instance.
    /// </summary>
    void OnDestroy()
    {
        if (object.ReferenceEquals(ms_instance, this))
        {
            ms_instance = null;
        }
    }

    public void OnInit()
    {
    }

    /// <summary>
    /// Unity runs a coroutine up to its first yield inside StartCoroutine, so both lists are
    /// already empty when OnPostInit returns.
    /// </summary>
    public IEnumerator CoPostInit()
    {
        usedDeckNames.Clear();
        customDecks.Clear();
        yield return null;
    }

    public void OnPostInit()
    {
        StartCoroutine(CoPostInit());
    }

    /// <summary>
    /// Both syncs run before the loops, so the inventory sync can fill customDecks before it is
    /// copied. The list is appended to without being cleared first.
    /// </summary>
    public void GetDecksCallback()
    {
        Data.StaticDataManager.Instance.GetDecksTableData.SyncClientAsset(cardMetaAsset);
        User.User.Instance.GetInventory.decks_inventory.SyncClientAsset(this);

        foreach (Deck deck in cardMetaAsset.PlayerDecks)
            this.allGameDecks.Add(deck);

        foreach (Deck deck in this.customDecks)
            this.allGameDecks.Add(deck);
    }

    /// <summary>
    /// Deck heads and cards must be in customDecks before GetDecksCallback copies them into
    /// allGameDecks.
    /// </summary>
    public void LoadStaticDecks()
    {
        LoadDecks();
        GetDecksCallback();
    }

    /// <summary>
    /// Changes memory only; nothing is written to the database.
    /// </summary>
    public void AddDeckInInventory(Deck deck)
    {
        if (!this.customDecks.Contains(deck))
            this.customDecks.Add(deck);

        if (!this.allGameDecks.Contains(deck))
            this.allGameDecks.Add(deck);
    }

    /// <summary>
    /// Searches customDecks only, not the static PlayerDecks.
    /// </summary>
    public bool HasDeckWithClass(CardClass cardClass)
    {
        return Util.TrueForAny(customDecks, deck => deck.ContainsCardClass(cardClass));
    }

    public int GetNbOfDecksOfClass(CardClass cardClass)
    {
        List<Deck> l = customDecks.FindAll(deck => deck.ContainsCardClass(cardClass));
        if (l != null)
            return l.Count;

        return 0;
    }

    public bool HasDeckWithCard(int _id)
    {
        return Util.TrueForAny(customDecks, deck => deck.ContainsCard(_id));
    }

    public bool HasDeckWithCard(CardAsset card)
    {
        return Util.TrueForAny(customDecks, deck => deck.ContainsCard(card));
    }

    /// <summary>
    /// Slots are matched by card id, not by reference, so every copy of the old version is
    /// replaced. modifiedDecks holds each changed deck once, even if it had several copies.
    /// </summary>
    public void OnUpgradeCard(CardAsset _prevVersion, CardAsset _nextVersion, Action _onDone)
    {
        List<Deck> modifiedDecks = new List<Deck>();

        foreach (Deck d in customDecks)
        {
            for (int i = 0; i < d.deckCards.Count; i++)
            {
                if (d.deckCards[i].card.id == _prevVersion.id)
                {
                    d.deckCards[i].card = _nextVersion;

                    if (!modifiedDecks.Contains(d))
                        modifiedDecks.Add(d);
                }
            }
        }

        // go server-side
        SendUpgradedCard(modifiedDecks, _onDone);
    }

    /// <summary>
    /// Uploads the decks one at a time. Each success removes the head of the list and recurses, and
    /// _onDone runs once the list is empty. Success moves on only while the server part is enabled.
    /// On error the chain stops and _onDone is not called.
    /// </summary>
    void SendUpgradedCard(List<Deck> _decks, Action _onDone)
    {
        if (_decks.Count > 0)
        {
            this.CompleteEditDeck(
            delegate (RequestBase req)
            {
                if (SystemSettings.EnableServerPart)
                {
                    _decks.RemoveAt(0);
                    SendUpgradedCard(_decks, _onDone);
                }
            },
            delegate ()
            {
                Debug.LogError("Couldn't update deck on server with new card version!\nDeck name:" + _decks[0].deckName);
            },
            _decks[0]);
        }
        else
            _onDone.Invoke();
    }

    /// <summary>
    /// Only decks in customDecks are sent. A server_id of -1 means the deck was never uploaded, so
    /// it is POSTed. Any other value PUTs over the existing server deck. With the server part
    /// disabled, a dummy request goes through the same callbacks. The deck's name and card links
    /// are written to the database first, each slot taking its new link row's id.
    /// </summary>
    public void CompleteEditDeck(RequestBase.RequestCompletionDelegate _onSuccess, Action _onError, Deck d)
    {
        if (Instance.customDecks.Contains(d))
        {
            SetDeckName(d.id, d.deckName);
            // Deletes the deck's DeckCardLink rows so that InsertDeckData can insert the current
            // card list without keeping old links.
            RemoveDeckHead(d.id);
            InsertDeckData(d);
            RequestBase request = null;
            if (SystemSettings.EnableServerPart)
                request = new RequestUserDecks(RequestManagerPlayer.Instance);
            else
                request = new RequestDummy(RequestManagerPlayer.Instance);

            // With no error handler, the single-callback overload is used.
            if (_onError != null)
                request.SetCallbacks(_onSuccess, _onError);
            else
                request.SetCallbacks(_onSuccess);

            request.Init(d.server_id == -1 ? RequestBase.MethodEnum.post : RequestBase.MethodEnum.put, d);
            RequestManagerPlayer.Instance.MakeRequest(request);
        }
        else
            Debug.LogWarning("CustomDecks does not contain the deck submitted");
    }

    public void GetPlayerCards()
    {
    }


    /// <summary>
    /// Appends "1" until the name is free, e.g. "Copy of A" taken gives "Copy of A1", and if that
    /// is taken too, "Copy of A11". The returned name is reserved right away.
    /// </summary>
    string GetUnusedName(string deckName)
    {
        if (!IsDeckNameUsed(deckName))
        {
            usedDeckNames.Add(deckName);
            return deckName;
        }
        else
            return GetUnusedName(deckName + "1");
    }

    public bool IsDeckNameUsed(string deckName)
    {
        return usedDeckNames.Contains(deckName);
    }

    #region Server Part

    /// <summary>
    /// Wrapper that gives JsonUtility a named list field to fill.
    /// </summary>
    public class InventoryDeckCollection
    {
        public List<User.InventoryDeck> decks = new List<User.InventoryDeck>();
    }

    public void SyncUserDecks(Action _onSuccess)
    {
        if (SystemSettings.EnableServerPart)
        {
            RequestUserDecks request = new RequestUserDecks(RequestManagerPlayer.Instance);
            request.SetCallbacks(
            delegate (RequestBase _response)
            {
                string jsonResp = _response.GetResponsePayload();
                InventoryDeckCollection decks = new InventoryDeckCollection();
                // JsonUtility cannot parse a top-level JSON array, so the server's array is
                // wrapped as the "decks" field of an object.
                JsonUtility.FromJsonOverwrite("{\"decks\":" + jsonResp + "}", decks);

                Dictionary<int, User.InventoryDeck> inventoryDecksData = User.User.Instance.GetInventory.decks_inventory.Data;
                // The inventory is replaced, not merged. Dictionary.Add throws if the response has
                // two decks with the same id.
                inventoryDecksData.Clear();

                foreach (User.InventoryDeck deck in decks.decks)
                    inventoryDecksData.Add(deck.id, deck);

                // Pushes the refreshed inventory into this manager after the dictionary is
                // rebuilt.
                User.User.Instance.GetInventory.decks_inventory.SyncClientAsset(this);

                if (_onSuccess != null)
                    _onSuccess.Invoke();
            }
            );
            request.Init(RequestBase.MethodEnum.get);
            RequestManagerPlayer.Instance.MakeRequest(request);
        }
        else
        {
            // Without the server part, the callback runs at once and no data changes.
            if (_onSuccess != null)
                _onSuccess.Invoke();
        }
    }

    /// <summary>
    /// True only for a deck in customDecks whose server_id is the lowest among them. Ties count as
    /// true, e.g. ids 5, 5, 9 give true for both decks with 5.
    /// </summary>
    public bool IsDefaultClientDeck(Deck deck)
    {
        if (!this.customDecks.Contains(deck))
            return false;

        for (int i = 0; i < this.customDecks.Count; i++)
        {
            Deck current = this.customDecks[i];
            if (current.server_id < deck.server_id)
                return false;
        }
        return true;
    }
    #endregion

    /// <summary>
    /// Builds one Deck per Decks row with one character. Rows whose character is not available are
    /// skipped.
    /// </summary>
    void LoadDeckHeads()
    {
        string query = "SELECT * FROM Decks;";
        SqliteDatabase db = new SqliteDatabase(Statistics.databaseFileName);
        try
        {
            DataTable result = db.ExecuteQuery(query);
            for (int loop = 0; loop < result.Rows.Count; ++loop)
            {
                DataRow row = result.Rows[loop];
                object oId = row["Id"];
                object oName = row["Name"];
                object oCharacterId = row["CharacterId"];
                object oServerId = row["ServerId"];
                object oStaticId = row["StaticId"];
                object oDeckEditId = row["DeckEditId"];
                // Only Id, Name and CharacterId are checked. The casts below expect ServerId,
                // StaticId and DeckEditId to hold ints as well.
                if (oId != null && oName != null && oCharacterId != null)
                {
                    Deck deck = CreateDefaultDeck();
                    deck.id = (int)oId;
                    deck.deckName = (string)oName;
                    deck.server_id = (int)oServerId;
                    deck.staticId = (int)oStaticId;
                    deck.deckEditId = (int)oDeckEditId;

                    Util.Assert(!this.usedDeckNames.Contains(deck.deckName));
                    // The name is reserved before the character lookup, so a skipped row still
                    // keeps its name.
                    this.usedDeckNames.Add(deck.deckName);

                    CharacterAsset charAsset = CardManager.Instance.FindAvailableCharacter((int)oCharacterId);
                    if (charAsset == null)
                    {
                        Debug.Log("LoadDeckHeads: unknown character id=" + (int)oCharacterId);
                        continue;
                    }
                    deck.characters.Add(charAsset);

                    customDecks.Add(deck);
                }
            }
        }
        catch (SqliteException ex)
        {
            Debug.LogError("[DB Exception]: " + ex);
        }
    }

    /// <summary>
    /// Returns null when no custom deck has this id.
    /// </summary>
    public Deck FindCustomDeck(int deckId)
    {
        return customDecks.Find(cd => cd.id == deckId);
    }

    /// <summary>
    /// Custom decks match on staticId, and -1 is excluded so that unlinked decks never match.
    /// PlayerDecks then match on their own id. The result can still be null after the assert.
    /// </summary>
    public Deck FindPlayableDeckByStaticId(int deckId)
    {
        Deck foundDeck = null;
        // Try find it in customDecks
        if (foundDeck == null)
            foundDeck = customDecks.Find(cd => cd.staticId != -1 && cd.staticId == deckId);
        // Try find it in player decks
        if (foundDeck == null)
            foundDeck = cardMetaAsset.PlayerDecks.Find(cd => cd.id == deckId);

        // Should not happen !
        Util.Assert(foundDeck != null, "ERROR: Cannot find deck with StaticId=" + deckId);

        return foundDeck;
    }

    Deck CreateDefaultDeck()
    {
        Deck newDeck = new Deck();
        newDeck.deckName = "[NONAME]";
        return newDeck;
    }

    /// <summary>
    /// Must run after LoadDeckHeads, because each link row finds its deck through FindCustomDeck.
    /// The link row Id becomes the slot's slotId.
    /// </summary>
    void LoadDeckCards()
    {
        string query = "SELECT * FROM DeckCardLink;";
        SqliteDatabase db = new SqliteDatabase(Statistics.databaseFileName);
        try
        {
            DataTable result = db.ExecuteQuery(query);
            for (int loop = 0; loop < result.Rows.Count; ++loop)
            {
                DataRow row = result.Rows[loop];
                object oDeckId = row["DeckId"];
                object oCardId = row["CardId"];
                object oSlotId = row["Id"];

                if (oSlotId != null && oDeckId != null && oCardId != null)
                {
                    CardAsset card = CardManager.Instance.FindAvailableCard((int)oCardId);
                    Deck deck = FindCustomDeck((int)oDeckId);
                    // Rows whose card or deck cannot be resolved are asserted on and then skipped.
                    Util.Assert(card != null && deck != null);

                    if (card != null && deck != null)
                    {
                        DeckCard deckCardEntry = new DeckCard();
                        deckCardEntry.slotId = (int)oSlotId;
                        deckCardEntry.card = card;

                        deck.deckCards.Add(deckCardEntry);
                    }
                }
            }
        }
        catch (SqliteException ex)
        {
            Debug.LogError("[DB Exception]: " + ex);
        }
    }

    void LoadDecks()
    {
        // Clearing first means a reload does not duplicate decks. usedDeckNames is not cleared
        // here.
        customDecks.Clear();

        // load deck heads
        LoadDeckHeads();

        // load deck cards
        LoadDeckCards();
    }

    /// <summary>
    /// Doubles single quotes so a name can sit inside a quoted SQL literal, e.g. Red's becomes
    /// Red''s.
    /// </summary>
    static string EscapeSql(string value)
    {
        if (value == null)
            return null;

        return value.Replace("'", "''");
    }

    /// <summary>
    /// Inserts only the head row. The default character is used when none is given, and CharacterId
    /// -1 is written if there is no default either.
    /// </summary>
    bool AddEmptyDeckToDB(string name, CharacterAsset characterAsset = null, int staticId = -1)
    {
        if (characterAsset == null)
            characterAsset = CardManager.Instance.GetDefaultCharacter();

        string query = "INSERT INTO  Decks ( Name, CharacterId, StaticId ) VALUES ( '" + EscapeSql(name) + "', '" + (characterAsset != null ? characterAsset.id : -1) + "', " + staticId + " );";

        if (SQLUtil.ExecuteScript(query))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Runs RemoveDeckCards, which deletes the Decks row, then RemoveDeckHead, which deletes the
    /// link rows. It succeeds only if both scripts succeed and customDecks held the id.
    /// </summary>
    bool RemoveDeck(int deckId)
    {
        if (RemoveDeckCards(deckId))
        {
            if (RemoveDeckHead(deckId))
            {
                if (customDecks.RemoveAll(cd => cd.id == deckId) > 0)
                    return true;
                else
                    return false;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Frees the deck's name only after the database and the list have been updated.
    /// </summary>
    bool RemoveDeck(Deck deck)
    {
        Util.Assert(deck.id != -1);
        Util.Assert(customDecks.Contains(deck));

        if (RemoveDeck(deck.id))
        {
            usedDeckNames.Remove(deck.deckName);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Deletes every DeckCardLink row of the deck; the Decks row itself stays.
    /// </summary>
    bool RemoveDeckHead(int deckId)
    {
        string query = "DELETE FROM DeckCardLink WHERE DeckId = '" + deckId + "';";

        if (SQLUtil.ExecuteScript(query))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Deletes the deck's row in Decks; its link rows are left alone.
    /// </summary>
    bool RemoveDeckCards(int deckId)
    {
        string query = "DELETE FROM Decks WHERE Id = '" + deckId + "';";

        if (SQLUtil.ExecuteScript(query))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A local add inserts a link row and takes its auto-increment id as slotId. A non-local add
    /// writes nothing and uses slotId 0.
    /// </summary>
    public DeckCard AddDeckCard(Deck deck, CardAsset cardAsset, bool isLocal)
    {
        Util.Assert(deck != null);
        Util.Assert(cardAsset != null);
        Util.Assert(cardAsset.id != -1);

        if (AddDeckCard(deck.id, cardAsset.id, isLocal))
        {
            DeckCard newCard = new DeckCard();
            newCard.card = cardAsset;
            if (!isLocal)
            {
                newCard.slotId = 0; // will be updated by data sync request
            }
            else
            {
                newCard.slotId = SQLUtil.GetLastAutoIncId("DeckCardLink");
            }
            deck.deckCards.Add(newCard);
            return newCard;
        }
        return null;
    }

    /// <summary>
    /// A non-local call skips SQL and counts as success.
    /// </summary>
    bool AddDeckCard(int deckId, int cardId, bool isLocal)
    {
        Util.Assert(cardId != -1);
        Util.Assert(deckId != -1);

        if (isLocal)
        {
            string query = "INSERT INTO DeckCardLink ( DeckId, CardId ) VALUES ( " + deckId + ", " + cardId + " );";
            return SQLUtil.ExecuteScript(query);
        }
        else
            return true;
    }

    /// <summary>
    /// Returns false on an id of -1 even if the asserts let the call through.
    /// </summary>
    public bool SetDeckCharacter(int deckId, int characterId)
    {
        Util.Assert(deckId != -1);
        Util.Assert(characterId != -1);

        if (deckId == -1 || characterId == -1)
            return false;

        string query = "UPDATE Decks SET CharacterId = '" + characterId + "' WHERE Id = '" + deckId + "';";

        if (SQLUtil.ExecuteScript(query))
            return true;

        return false;
    }

    /// <summary>
    /// Replaces only characters[0], so the deck must already have a character.
    /// </summary>
    bool SetDeckCharacter(Deck deck, CharacterAsset characterAsset)
    {
        Util.Assert(characterAsset != null);
        Util.Assert(characterAsset.id != -1);
        Util.Assert(CardManager.Instance.ExistsCharacter(characterAsset));

        if (SetDeckCharacter(deck.id, characterAsset.id))
        {
            deck.characters[0] = characterAsset;
            return true;
        }
        return false;
    }

    /// <summary>
    /// The copy has no database id, and its slots are -1 until InsertDeckData numbers them. The
    /// card and character assets are shared, not copied. The new name is reserved through
    /// GetUnusedName.
    /// </summary>
    Deck CloneDeck(Deck deck)
    {
        if (deck == null)
            return null;

        Deck cloneDeck = new Deck();
        cloneDeck.deckName = GetUnusedName("Copy of " + deck.deckName);
        cloneDeck.characters.AddRange(deck.characters);
        deck.deckCards.ForEach(dc => {
            DeckCard newDC = new DeckCard();
            newDC.slotId = -1;
            newDC.card = dc.card;
            cloneDeck.deckCards.Add(newDC);
        });

        return cloneDeck;
    }

    /// <summary>
    /// Returns -1 unless exactly one row has this name, so it depends on deck names being unique.
    /// </summary>
    int GetDeckId(string deckName)
    {
        string query = "SELECT Id FROM Decks WHERE Name = '" + EscapeSql(deckName) + "';";
        SqliteDatabase db = new SqliteDatabase(Statistics.databaseFileName);
        try
        {
            DataTable result = db.ExecuteQuery(query);
            if (result.Rows.Count != 1)
                return -1;

            DataRow row = result.Rows[0];
            object oId = row["Id"];
            if (oId == null)
                return -1;
            return (int)oId;
        }
        catch (SqliteException ex)
        {
            Debug.LogError("[DB Exception]: " + ex);
            return -1;
        }
    }

    /// <summary>
    /// Inserts the head row, finds its id by the unique name, then writes the cloned character and
    /// card links. The clone joins customDecks but not allGameDecks.
    /// </summary>
    Deck AddCloneOfDeck(Deck deck)
    {
        Deck cloneDeck = CloneDeck(deck);

        if (!AddEmptyDeckToDB(cloneDeck.deckName, CardManager.Instance.GetDefaultCharacter()))
            return null;

        int deckId = GetDeckId(cloneDeck.deckName);
        if (deckId == -1)
            return null;

        cloneDeck.id = deckId;

        if (InsertDeckData(cloneDeck))
        {
            customDecks.Add(cloneDeck);
            return cloneDeck;
        }
        return null;
    }

    /// <summary>
    /// The new deck's id is the last auto-increment id of Decks. It is added to both lists, but its
    /// name is not added to usedDeckNames.
    /// </summary>
    public Deck AddEmptyDeck(string deckName, CharacterAsset charAsset = null, int staticId = -1)
    {
        if (!AddEmptyDeckToDB(deckName, charAsset != null ? charAsset : CardManager.Instance.GetDefaultCharacter(), staticId))
            return null;

        Deck deck = new Deck();
        deck.id = SQLUtil.GetLastAutoIncId("Decks");
        deck.staticId = staticId;
        deck.deckName = deckName;
        deck.characters.Add(charAsset != null ? charAsset : CardManager.Instance.GetDefaultCharacter());
        customDecks.Add(deck);

        if (!Instance.allGameDecks.Contains(deck))
            Instance.allGameDecks.Add(deck);

        return deck;
    }

    /// <summary>
    /// BEGIN/END commits the character update and all card links together. Each slot then takes its
    /// new link row's id: the rows are numbered in a run ending at the last one inserted.
    /// </summary>
    bool InsertDeckData(Deck deck)
    {
        string query = "BEGIN;";

        query += "UPDATE Decks SET CharacterId = '" + deck.characters[0].id + "' WHERE Id = '" + deck.id + "';";

        foreach (DeckCard deckCard in deck.deckCards)
        {
            query += "INSERT INTO DeckCardLink ( DeckId, CardId ) VALUES ( " + deck.id + ", " + deckCard.card.id + " );";
        }

        query += "END;";

        bool done = SQLUtil.ExecuteScript(query);
        // Example: 3 cards with last link id 42 gives a starting value of 39, so the slots become
        // 40, 41 and 42. The ids are assigned even if the script failed.
        int slotId = SQLUtil.GetLastAutoIncId("DeckCardLink") - deck.deckCards.Count;
        deck.deckCards.ForEach(dc => dc.slotId = ++slotId);
        return done;
    }

    /// <summary>
    /// Deletes a single link row by its id, which is the slotId.
    /// </summary>
    bool RemoveDeckCard(int slotId)
    {
        string query = "DELETE FROM DeckCardLink WHERE Id = '" + slotId + "';";

        if (SQLUtil.ExecuteScript(query))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The entry must belong to the deck. The in-memory entry is removed only after its row is
    /// deleted.
    /// </summary>
    public bool RemoveDeckCard(Deck deck, DeckCard deckCard)
    {
        Util.Assert(deck != null);
        Util.Assert(deckCard != null);
        Util.Assert(deckCard.slotId != -1);

        if (!deck.deckCards.Contains(deckCard))
        {
            Util.Log("Deck '" + deck.deckName + "' doesn't contain card '" + deckCard.card.displayName + "'!");
            return false;
        }

        if (RemoveDeckCard(deckCard.slotId))
        {
            deck.deckCards.Remove(deckCard);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Removes only the first slot whose asset is the same reference. Returning inside the loop
    /// keeps the list from being changed while foreach is still running over it.
    /// </summary>
    bool RemoveDeckCard(Deck deck, CardAsset deckCard)
    {
        Util.Assert(deck != null);
        Util.Assert(deckCard != null);

        foreach (DeckCard dc in deck.deckCards)
        {
            if (dc.card == deckCard)
            {
                if (RemoveDeckCard(dc.slotId))
                {
                    deck.deckCards.Remove(dc);
                    return true;
                }
                return false;
            }
        }
        return false;
    }

    /// <summary>
    /// Wipes both tables in one transaction and frees all names, but customDecks and allGameDecks
    /// stay as they are.
    /// </summary>
    bool ClearAllDecks()
    {
        string query = string.Empty;
        query += "BEGIN;";
        query += "DELETE FROM DeckCardLink;";
        query += "DELETE FROM Decks;";
        query += "END;";
        if (!SQLUtil.ExecuteScript(query))
            return false;

        usedDeckNames.Clear();
        return true;
    }

    /// <summary>
    /// Writes the name with no uniqueness check; CompleteEditDeck uses it to save an edited name.
    /// </summary>
    bool SetDeckName(int deckId, string newName)
    {
        Util.Assert(deckId != -1);
        Util.Assert(newName != null && newName.Length > 0);

        string query = "UPDATE Decks SET Name = '" + EscapeSql(newName) + "' WHERE Id = '" + deckId + "';";

        if (SQLUtil.ExecuteScript(query))
            return true;

        return false;
    }

    /// <summary>
    /// Rejects a name that is already in usedDeckNames. This overload asserts at least 5
    /// characters, but it does not reserve the new name or free the old one.
    /// </summary>
    bool SetDeckName(Deck deck, string newName)
    {
        Util.Assert(deck != null);
        Util.Assert(deck.id != -1);
        Util.Assert(newName != null && newName.Length >= 5);

        if (usedDeckNames.Contains(newName))
        {
            Util.Log("Deck Name '" + newName + "' already exists!");
            return false;
        }

        if (SetDeckName(deck.id, newName))
        {
            deck.deckName = newName.Clone() as string;
            return true;
        }
        return false;
    }

    /// <summary>
    /// The deck must be in customDecks, or the assignment throws. Memory is changed before the SQL
    /// runs, whether or not the SQL succeeds.
    /// </summary>
    public bool SetDeckServerId(int deckId, int serverId)
    {
        Util.Assert(deckId != -1);
        Util.Assert(serverId > 0);

        Deck deck = FindCustomDeck(deckId);
        deck.server_id = serverId;
        string query = "UPDATE Decks SET ServerId = '" + serverId + "' WHERE Id = '" + deckId + "';";

        if (SQLUtil.ExecuteScript(query))
            return true;

        return false;
    }

    public bool SetDeckEditId(int deckId, int editId)
    {
        Util.Assert(deckId != -1);

        Deck deck = FindCustomDeck(deckId);

        // Values of zero or less become 1, e.g. 0 or -3 are both stored as 1.
        if (editId <= 0)
            editId = 1;

        deck.deckEditId = editId;
        string query = "UPDATE Decks SET DeckEditId = '" + editId + "' WHERE Id = '" + deckId + "';";

        if (SQLUtil.ExecuteScript(query))
            return true;

        return false;
    }
}
