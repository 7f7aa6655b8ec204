/*
 * Tracks the player's scenario and battle progress from the server and projects it onto the static
 * scenario asset as lock, unlock and win states. Server text is read into the progress list, and
 * two flags record whether progress exists and whether any response came back. Lookups return null
 * until progress is present. SyncClientAsset depends on those lookups, so before data arrives or
 * FakeInit runs, every scenario it visits ends up LOCKED.
 */
using System.Collections.Generic;
using UnityEngine;
using MelmeVio.Data;

namespace MelmeVio
{
    namespace User
    {
        public class BattleProgress
        {
            /// <summary>
            /// Receives the deserialized UserScenario entries in its env list; AddScenarioEntity
            /// also appends placeholders to that list.
            /// </summary>
            UserScenarioEnv progress = new UserScenarioEnv();

            public BattleProgress()
            {
                HasProgress = false;
                HasDownload = false;
            }
            public bool HasProgress
            {
                get;
                private set;
            }
            public bool HasDownload
            {
                get;
                private set;
            }

            public void Clear()
            {
                progress.Clear();
            }

            /// <summary>
            /// JsonUtility cannot read a bare top-level array, so the payload is wrapped under the
            /// env field. An empty string leaves both flags and the list untouched.
            /// </summary>
            public void OnReceivedDataFromServer(string str)
            {
                if (str.Length > 0)
                {
                    str = "{\"env\": " + str + "}";
                    JsonUtility.FromJsonOverwrite(str, progress);
                    HasProgress = true;
                    HasDownload = true;
                }
            }
            /// <summary>
            /// Marks the exchange as finished without progress, so GetUserScenario keeps returning
            /// null.
            /// </summary>
            public void OnRequestError()
            {
                HasProgress = false;
                HasDownload = true;
            }

            public UserScenario GetUserScenario(Scenario sc)
            {
                // Matches on the static scenario id, and the first entry with that id wins.
                if (sc == null || !HasProgress)
                    return null;
                return progress.env.Find(x => x.GetScenarioStaticDataId == sc.id);
            }

            // Useful for adding a Scenario with no UserScenario progress, assumes not HasDownload
            public void AddScenarioEntity(Scenario sc)
            {
                // A missing entry becomes a placeholder with id -1 and one Unavailable battle
                // entry per static battle. Whether new or existing, an Unavailable scenario is
                // then raised to Available, and other statuses are kept.
                UserScenario us = GetUserScenario(sc);
                if (us == null)
                {
                    us = new UserScenario();
                    us.id = -1;
                    us.scenario = new StaticDataLink();
                    us.scenario.id = sc.id;
                    us.status = EntityStatus.Unavailable;
                    us.userBattles = new List<UserScenarioBattle>();
                    foreach (ScenarioBattle scb in sc.battles)
                    {
                        UserScenarioBattle usb = new UserScenarioBattle();
                        usb.id = -1;
                        usb.scenarioBattle = new StaticDataLink();
                        usb.scenarioBattle.id = scb.id;
                        usb.isWin = 0;
                        usb.status = EntityStatus.Unavailable;
                        us.userBattles.Add(usb);
                    }
                    progress.env.Add(us);
                }
                if (us.status == EntityStatus.Unavailable)
                {
                    us.status = EntityStatus.Available;
                }
            }

            // Useful for adding a ScenarioBattle with no UserScenarioBattle progress, assumes not HasDownload
            public void AddScenarioBattleEntity(ScenarioBattle scb)
            {
                UserScenarioBattle usb = GetUserScenarioBattle(scb);
                // The battle entry must already exist, for example from AddScenarioEntity, and its
                // scenario must not be LOCKED. Only an Unavailable battle is promoted.
                Util.Assert(usb != null);
                Util.Assert(scb.scenario.state != ScenarioState.LOCKED);
                if (usb.status == EntityStatus.Unavailable)
                {
                    usb.status = EntityStatus.Available;
                }
            }

            public UserScenarioBattle GetUserScenarioBattle(ScenarioBattle scb)
            {
                // Goes through the owning scenario's entry, so it returns null whenever that
                // scenario has no progress.
                UserScenario us = GetUserScenario(scb.scenario);
                if (us != null)
                    return us.userBattles.Find(x => x.GetScenarioBattleStaticDataId == scb.id);
                return null;
            }


            public void SyncClientAsset(ScenarioManagerAsset asset)
            {
                // Example: an Available scenario with three battles whose entries are won, won,
                // and Available but unwon becomes UNLOCKED, with battles WON, WON, UNLOCKED. If
                // all three are won, the scenario becomes WON even when its own status is not
                // Finished.
                for (int i = 0; i < asset.Scenarios.Count; ++i)
                {
                    Scenario scenario = asset.Scenarios[i];
                    // Each scenario starts LOCKED. Battles of a scenario that stays locked are not
                    // touched and keep whatever state they had.
                    scenario.state = ScenarioState.LOCKED;

                    bool isMainStory = (scenario.type == Scenario.Type.ADVENTURE || scenario.type == Scenario.Type.TUTORIAL);
                    UserScenario userscenario = GetUserScenario(scenario);
                    // only set to unlocked if progress exists
                    if (userscenario != null && userscenario.status >= EntityStatus.Available)
                    {
                        scenario.state = ScenarioState.UNLOCKED;
                        if (userscenario.status == EntityStatus.Finished)
                            scenario.state = ScenarioState.WON;

                        for (int j = 0; j < scenario.battles.Count; ++j)
                        {
                            ScenarioBattle battle = scenario.battles[j];
                            battle.state = ScenarioState.LOCKED;
                            UserScenarioBattle userbattle = GetUserScenarioBattle(scenario.battles[j]);
                            // The >= test treats Available and every EntityStatus value ordered
                            // after it as unlocked.
                            if (userbattle != null && userbattle.status >= EntityStatus.Available)
                            {
                                battle.state = ScenarioState.UNLOCKED;
                                if (userbattle.isWin == 1)
                                    battle.state = ScenarioState.WON;
                            }
                        }
                        // condition for passing story, win all battles
                        bool won = scenario.battles.TrueForAll(s => s.state == ScenarioState.WON);
                        // TrueForAll is true for an empty list, so an unlocked scenario with no
                        // battles is marked WON.
                        if (won)
                            scenario.state = ScenarioState.WON;
                    }
                }
            }

            /// <summary>
            /// Sets both flags without loading anything, so lookups search the current, possibly
            /// empty, list.
            /// </summary>
            public void FakeInit()
            {
                HasProgress = true;
                HasDownload = true;
            }
        }
    }
}
