using System.IO;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class ServicesTests : GameTest
{
    static void StartAnalytics() {
        ScriptableObject.CreateInstance<SystemSettings>().OnEnable();
        AddManager<AnalyticsManager>("Analytics").GetComponent<ManagerComponent>().OnInit();
    }

    [Fact]
    public void AnalyticsEventsAreCachedAcrossSessionsAndFlushedToTheTransports() {
        StartAnalytics();
        Statistics.SendEventLevelUp(1, 2);
        string log = Path.Combine(dataPath, "analytics.log");
        Assert.True(File.Exists(Path.Combine(dataPath, "analytics.dat")));
        Assert.False(File.Exists(log));

        EngineHost.Reset(dataPath);
        StartAnalytics();
        int sent = 0;
        while (!File.Exists(log) && sent < 5) {
            Statistics.SendIapError("gems_" + sent++, "cancelled");
        }
        string[] lines = File.ReadAllLines(log);
        Assert.Equal(5, lines.Length);
        Assert.Contains(lines, line => line.Contains("levelUp"));
        Assert.Contains("gems_" + (sent - 1), lines[4]);
    }
}
