/*
 * Downloads and holds every static game-data table, one StaticDataTable per type, each pairing an
 * empty collection with a factory for its server request. Init rebuilds that list and, when server
 * use applies, sends one request per table. Each response goes to the table's collection and marks
 * the table finished, with or without an error, and IsInited and HadError combine those flags. The
 * typed properties find a table by type and cast its collection. Instance points to the latest
 * constructed manager until OnDestroy clears it, and ReGetTable re-requests one table after Init.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelmeVio
{
    namespace Data
    {
        // Singleton loads and provides all static data.
        public class StaticDataManager
        {
            /// <summary>
            /// Set by Init. The request factories read this field when invoked, so a later Init
            /// also changes the manager that ReGetTable uses.
            /// </summary>
            RequestManager manager;

            /// <summary>
            /// Optional hook fired once per request sent and once per successful response, but
            /// never on an error response. On a clean load it fires twice per table.
            /// </summary>
            System.Action onProgress;
            /// <summary>
            /// One-shot callback armed by ReGetTable; the next successful response of any table
            /// runs it and then clears it, and the next error response clears it without running it.
            /// </summary>
            System.Action onTableGet;

            /// <summary>
            /// Empty until Init replaces it, which keeps IsInited false and makes
            /// GetGameSettingsData return null.
            /// </summary>
            List<StaticDataTable> tables = new List<StaticDataTable>();

            static StaticDataManager ms_instance = null;
            /// <summary>
            /// Returns null before any construction and after OnDestroy.
            /// </summary>
            public static StaticDataManager Instance
            {
                get { return ms_instance; }
            }

            public StaticDataManager()
            {
                // Each new manager overwrites the static reference, so the latest construction
                // wins.
                ms_instance = this;
            }
            
            /// <summary>
            /// The class declares no base type, so nothing calls this automatically. It clears the
            /// reference even when another manager is the current one.
            /// </summary>
            public void OnDestroy()
            {
                ms_instance = null;
            }

            StaticDataTable GetTable(StaticDataTableTypes type)
            {
                // Returns the first table of the matching type, or null when Init has not
                // registered it. The accessors below dereference the result directly, so they must
                // only be read after Init.
                return tables.Find(x => x.type.Equals(type));
            }

            public GameSettingsCollection GetGameSettingsData
            {
                get
                {
                    // Only this accessor guards against an empty table list, returning null
                    // instead.
                    if (tables.Count <= 0)
                    {
                        return null;
                    }
                    return GetTable(StaticDataTableTypes.GameSettings).table as GameSettingsCollection;
                }
            }

            public CardAbilityCollection GetCardAbilityTableData
            {
                get
                {
                    // Each accessor casts with as, so a table holding a different collection type
                    // yields null rather than an exception.
                    return GetTable(StaticDataTableTypes.CardAbility).table as CardAbilityCollection;
                }
            }
            public CardsCollection GetCardsTableData
            {
                get
                {
                    return GetTable(StaticDataTableTypes.Cards).table as CardsCollection;
                }
            }
            public CardsUpgradeDefaultCostCollection GetCardsUpgradeDefaultCostTableData
            {
                get
                {
                    return GetTable(StaticDataTableTypes.CardsUpgradeDefaultCost).table as CardsUpgradeDefaultCostCollection;
                }
            }
            public DecksCollection GetDecksTableData
            {
                get
                {
                    return GetTable(StaticDataTableTypes.Decks).table as DecksCollection;
                }
            }
            public ProductsCollection GetCurrenciesTableData
            {
                get
                {
                    // Currencies, Items, Avatars and SpecialUserItems all store a
                    // ProductsCollection. Their accessors share a return type and differ only in
                    // the table type they ask for.
                    return GetTable(StaticDataTableTypes.Currencies).table as ProductsCollection;
                }
            }

            public ProductsCollection GetPacksTableData
            {
                get
                {
                    return GetTable(StaticDataTableTypes.Packs).table as ProductsCollection;
                }
            }
            public ProductsCollection GetItemsTableData
            {
                get
                {
                    return GetTable(StaticDataTableTypes.Items).table as ProductsCollection;
                }
            }
            public ScenariosCollection GetScenariosTableData
            {
                get
                {
                    return GetTable(StaticDataTableTypes.Scenario).table as ScenariosCollection;
                }
            }
            public ScenarioBattlesCollection GetScenarioBattlesTableData
            {
                get
                {
                    return GetTable(StaticDataTableTypes.ScenarioBattle).table as ScenarioBattlesCollection;
                }
            }
            public ScenarioBattleRewardsCollection GetScenarioBattleRewardsTableData
            {
                get
                {
                    return GetTable(StaticDataTableTypes.ScenarioBattleRewards).table as ScenarioBattleRewardsCollection;
                }
            }
            public ShopCollection GetShopTableData
            {
                get
                {
                    return GetTable(StaticDataTableTypes.Shop).table as ShopCollection;
                }
            }
            public XpLevelsCollection GetXpLevelsTableData
            {
                get
                {
                    return GetTable(StaticDataTableTypes.Xp).table as XpLevelsCollection;
                }
            }
            public AbilityCollection GetAbilityTableData
            {
                get
                {
                    return GetTable(StaticDataTableTypes.Ability).table as AbilityCollection;
                }
            }
            public AbilityUpgradeCollection GetAbilityUpgradeTableData
            {
                get
                {
                    return GetTable(StaticDataTableTypes.AbilityUpgrade).table as AbilityUpgradeCollection;
                }
            }
            public ProductsCollection GetAvatarsTableData
            {
                get
                {
                    return GetTable(StaticDataTableTypes.Avatars).table as ProductsCollection;
                }
            }
            public ProductsCollection GetSpecialUserItemsTableData
            {
                get
                {
                    return GetTable(StaticDataTableTypes.SpecialUserItems).table as ProductsCollection;
                }
            }
            public GachaBoxCollection GetGachaBoxTableData
            {
                get
                {
                    return GetTable(StaticDataTableTypes.GachaBox).table as GachaBoxCollection;
                }
            }
            public GachaBoxDefinitionsCollection GetGachaBoxDefinitionTableData
            {
                get
                {
                    return GetTable(StaticDataTableTypes.GachaBoxDefinition).table as GachaBoxDefinitionsCollection;
                }
            }
		    public CardsUnlockCollection GetCardsUnlockDefinitionTableData
		    {
			    get
			    {
				    return GetTable(StaticDataTableTypes.CardsUnlock).table as CardsUnlockCollection;
			    }
		    }
		    public DailyLoginCollection GetDailyLoginTableData
		    {
			    get
			    {
				    return GetTable(StaticDataTableTypes.DailyLogin).table as DailyLoginCollection;
			    }
		    }
            public FeaturesCollection GetFeaturesTableData
		    {
			    get
			    {
				    return GetTable(StaticDataTableTypes.Features).table as FeaturesCollection;
			    }
		    }
            public CardsProbabilitiesCollection GetCardsPrioritiesTableData
            {
                get
                {
                    return GetTable(StaticDataTableTypes.CardsPriorities).table as CardsProbabilitiesCollection;
                }
            }

            /// <summary>
            /// True only when at least one table exists and every table is finished. A failed
            /// download also counts as finished, so pair this with HadError. Example: with 21
            /// tables and 20 responses so far, it stays false.
            /// </summary>
            public bool IsInited()
            {
                bool res = false;
                if (tables.Count > 0)
                {
                    res = true;
                    for (int i = 0; i < tables.Count; i++)
                    {
                        res &= tables[i].downloadFinished;
                    }
                }

                return res;
            }

            public bool HadError()
            {
                // True if any table's most recent response was an error; false for an empty list.
                bool res = false;
                foreach (StaticDataTable table in tables)
                {
                    res |= table.hadDownloadError;
                }

                return res;
            }

            // onProgress called when a new request is sent.
            public void Init(RequestManager man, System.Action _onProg = null)
            {
                // A later Init replaces the table list and discards downloaded collections.
                // Delegates of requests still in flight look tables up by type, so their responses
                // land in the new list's matching table.
                manager = man;
                onProgress = _onProg;

                tables = new List<StaticDataTable>();

                // Each registration names the type key, an empty collection that will receive the
                // payload, and a lambda that builds the request only when called. List order here
                // is the order in which requests are sent.
                StaticDataTable table = new StaticDataTable();
                table.type = StaticDataTableTypes.GameSettings;
                table.table = new GameSettingsCollection();
                table.reqCreator = () => new RequestGameSettings(manager);
                tables.Add(table);

                table = new StaticDataTable();
                table.type = StaticDataTableTypes.CardAbility;
                table.table = new CardAbilityCollection();
                table.reqCreator = () => new RequestCardAbilities(manager);
                tables.Add(table);

                table = new StaticDataTable();
                table.type = StaticDataTableTypes.Cards;
                table.table = new CardsCollection();
                table.reqCreator = () => new RequestCards(manager);
                tables.Add(table);

                table = new StaticDataTable();
                table.type = StaticDataTableTypes.Ability;
                table.table = new AbilityCollection();
                table.reqCreator = () => new RequestAbilities(manager);
                tables.Add(table);

                table = new StaticDataTable();
                table.type = StaticDataTableTypes.AbilityUpgrade;
                table.table = new AbilityUpgradeCollection();
                table.reqCreator = () => new RequestAbilityUpgrades(manager);
                tables.Add(table);

                table = new StaticDataTable();
                table.type = StaticDataTableTypes.Decks;
                table.table = new DecksCollection();
                table.reqCreator = () => new RequestStaticDecks(manager);
                tables.Add(table);

                table = new StaticDataTable();
                table.type = StaticDataTableTypes.Scenario;
                table.table = new ScenariosCollection();
                table.reqCreator = () => new RequestScenario(manager);
                tables.Add(table);

                table = new StaticDataTable();
                table.type = StaticDataTableTypes.ScenarioBattle;
                table.table = new ScenarioBattlesCollection();
                table.reqCreator = () => new RequestScenarioBattle(manager);
                tables.Add(table);

                table = new StaticDataTable();
                table.type = StaticDataTableTypes.Currencies;
                // The four ProductsCollection tables each get their own name string in the
                // constructor.
                table.table = new ProductsCollection("CurrencyCollection");
                table.reqCreator = () => new RequestCurrencies(manager);
                tables.Add(table);

                table = new StaticDataTable();
                table.type = StaticDataTableTypes.Items;
                table.table = new ProductsCollection("ItemsCollection");
                table.reqCreator = () => new RequestItems(manager);
                tables.Add(table);

                table = new StaticDataTable();
                table.type = StaticDataTableTypes.CardsUpgradeDefaultCost;
                table.table = new CardsUpgradeDefaultCostCollection();
                table.reqCreator = () => new RequestCardsUpgradeDefaultCost(manager);
                tables.Add(table);

                table = new StaticDataTable();
                table.type = StaticDataTableTypes.Shop;
                table.table = new ShopCollection();
                table.reqCreator = () => new RequestShop(manager);
                tables.Add(table);

                table = new StaticDataTable();
                table.type = StaticDataTableTypes.Xp;
                table.table = new XpLevelsCollection();
                table.reqCreator = () => new RequestXpLevels(manager);
                tables.Add(table);

                table = new StaticDataTable();
                table.type = StaticDataTableTypes.Avatars;
                table.table = new ProductsCollection("AvatarsCollection");
                table.reqCreator = () => new RequestAvatars(manager);
                tables.Add(table);

                table = new StaticDataTable();
                table.type = StaticDataTableTypes.SpecialUserItems;
                table.table = new ProductsCollection("SpecialUserItemsCollection");
                table.reqCreator = () => new RequestSpecialUserItems(manager);
                tables.Add(table);

                table = new StaticDataTable();
                table.type = StaticDataTableTypes.GachaBox;
                table.table = new GachaBoxCollection();
                table.reqCreator = () => new RequestGacha(manager);
                tables.Add(table);

                table = new StaticDataTable();
                table.type = StaticDataTableTypes.GachaBoxDefinition;
                table.table = new GachaBoxDefinitionsCollection();
                table.reqCreator = () => new RequestGachaDefinitions(manager);
                tables.Add(table);

			    table = new StaticDataTable();
			    table.type = StaticDataTableTypes.CardsUnlock;
			    table.table = new CardsUnlockCollection();
			    table.reqCreator = () => new RequestCardsUnlock(manager);
			    tables.Add(table);
                
			    table = new StaticDataTable();
			    table.type = StaticDataTableTypes.DailyLogin;
			    table.table = new DailyLoginCollection();
			    table.reqCreator = () => new RequestDailyLogin(manager);
			    tables.Add(table);
                
                table = new StaticDataTable();
			    table.type = StaticDataTableTypes.Features;
			    table.table = new FeaturesCollection();
			    table.reqCreator = () => new RequestStaticFeatures(manager);
			    tables.Add(table);

                table = new StaticDataTable();
                table.type = StaticDataTableTypes.CardsPriorities;
                table.table = new CardsProbabilitiesCollection();
                table.reqCreator = () => new RequestCardsProbabilities(manager);
                tables.Add(table);

                // Requests go out when no UICamera instance exists or the server part is enabled.
                // Otherwise, in fake-server mode every table is marked finished with no data so
                // IsInited turns true. Without that setting, the tables stay unfinished and
                // IsInited stays false.
                if (UICamera.Instance == null || SystemSettings.EnableServerPart)
                {
                    foreach (StaticDataTable dt in tables)
                    {
                        // A table with no factory is only logged and never finishes, which keeps
                        // IsInited false until the next Init.
                        if (dt.reqCreator != null)
                        {
                            // Calling the factory here builds a fresh request object for each
                            // send.
                            InitTable(dt.type, dt.reqCreator());
                        }
                        else
                        {
                            Debug.LogWarning("Table without req creator !!! " + dt.table.ToString());
                        }
                    }
                }
                else
                {
                    if (SystemSettings.Instance.fakeServerForStudyGroup)
                    {
                        foreach (StaticDataTable dt in tables)
                        {
                            // This leaves the collections empty and hadDownloadError false, so
                            // HadError also reports false.
                            dt.downloadFinished = true;
                        }
                    }
                }
            }

            void InitTable(StaticDataTableTypes _tableType, NetRequestBase _request)
            {
                // Callbacks are attached before the request reaches the manager. The progress hook
                // fires before sending, so it counts requests issued, not completed.
                _request.SetCallbacks(MakeOnReceiveDelegate(_tableType), OnError(_tableType));
                if (onProgress != null)
                {
                    onProgress();
                }

                manager.MakeRequest(_request);
            }

            /// <summary>
            /// The delegate captures only the table type and finds the table when the response
            /// arrives. It then feeds the payload to the collection, marks the table finished and
            /// clears any earlier error flag, so a retried table that succeeds no longer counts as
            /// failed.
            /// </summary>
            RequestBase.RequestCompletionDelegate MakeOnReceiveDelegate(StaticDataTableTypes _tableType)
            {
                return delegate (RequestBase _request)
                {
                    string responsePayload = _request.GetResponsePayload();

                    StaticDataTable table = GetTable(_tableType);
                    table.table.OnReceivedDataFromServer(responsePayload);
                    table.downloadFinished = true;
                    table.hadDownloadError = false;

                    // Fires after the table is marked finished, so a handler that calls IsInited
                    // already sees this table as done.
                    if (onProgress != null)
                    {
                        onProgress();
                    }

                    // The one-shot callback runs after the table is updated, so code in it can
                    // read the new data.
                    if (onTableGet != null)
                    {
                        onTableGet();
                        onTableGet = null;
                    }
                };
            }
            /// <summary>
            /// Marks the table finished but failed, and drops any pending ReGetTable callback
            /// without calling it. The progress hook is not fired here.
            /// </summary>
            RequestBase.RequestCompletionDelegate OnError(StaticDataTableTypes _tableType)
            {
                return delegate (RequestBase _request)
                {
                    StaticDataTable table = GetTable(_tableType);
                    table.downloadFinished = true;
                    table.hadDownloadError = true;
                    onTableGet = null;
                };
            }

            public void ReGetTable(StaticDataTableTypes _type, System.Action _onSuccess)
            {
                // Only one re-fetch may be pending at a time, because onTableGet is a single
                // shared slot.
                Util.Assert(onTableGet == null);
                StaticDataTable table = tables.Find(x => x.type.Equals(_type));

                if (table != null)
                {
                    // The callback is armed before sending. When the type is not registered, only
                    // the warning is logged and _onSuccess is never called.
                    onTableGet = _onSuccess;
                    // Reuses the table's own factory and the same InitTable path, so the progress
                    // hook also fires for the re-fetch.
                    InitTable(table.type, table.reqCreator());
                }
                else
                {
                    Debug.LogWarning("did not find tableType:" + _type);
                }
            }
        }
    }
}
