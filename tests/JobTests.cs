/*
 * Drives the whole game through text commands, one test per feature, and checks the rendered
 * screen text and the captured console output. Each test starts fresh: the constructor sets the
 * shared BuyableService singleton's private boolean fields back to true, sends Console output into
 * a private buffer, then builds the scene and runs the engine with 0. Dispose puts the previous
 * console writer back. Play runs its commands in order and returns the screen as it stands after
 * the last one. Count reads the buffer to check that a story block fired exactly once.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job, played from the start through the example's scene and commands, as a player
/// would type them, and read from what the screen and the console show.
/// </summary>
public class JobTests : IDisposable
{
    /// <summary>
    /// The writer in place before the test, kept so Dispose can restore it; otherwise later tests
    /// would keep writing into this instance's buffer.
    /// </summary>
    private readonly TextWriter console = Console.Out;
    /// <summary>
    /// Holds everything printed during one test, including the "[story] ..." lines the assertions
    /// look for.
    /// </summary>
    private readonly StringWriter output = new StringWriter();

    public JobTests()
    {
        // The story's once-only blocks are armed again, as at a new start of the game.
        foreach (FieldInfo flag in typeof(BuyableService).GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(field => field.FieldType == typeof(bool)))
        {
            // Every private instance bool field of the singleton is set to true; fields of other
            // types keep whatever an earlier test left in them.
            flag.SetValue(BuyableService.Instance, true);
        }
        // Output is redirected before the scene is built and run, so anything they print already
        // lands in the buffer.
        Console.SetOut(output);
        Scene.Build();
        Engine.Run(0);
    }

    public void Dispose()
    {
        Console.SetOut(console);
    }

    /// <summary>
    /// With no commands it only returns the current screen, which is how the first test reads the
    /// start state.
    /// </summary>
    private static string Play(params string[] commands)
    {
        foreach (string command in commands)
        {
            Program.Execute(command);
        }
        return Program.Screen();
    }

    /// <summary>
    /// The name can be a zone id such as L0C0 or a popup button name such as House, since both
    /// carry a BuildingButtonPrefab.
    /// </summary>
    private static BuildingButtonPrefab Zone(string name)
    {
        return Program.Find(name).GetComponent<BuildingButtonPrefab>();
    }

    /// <summary>
    /// Splitting on the text gives one more piece than there are matches, so "a x a" split on "a"
    /// yields 3 pieces, meaning 2 matches; it counts over all output since the constructor.
    /// </summary>
    private int Count(string text)
    {
        return output.ToString().Split(text).Length - 1;
    }

    [Fact]
    public void StartShowsResourcesNewZonesAndOneButtonABuildingByCategory()
    {
        string screen = Play();
        Assert.Contains("\"30 WORKFORCE\"", screen);
        Assert.Contains("\"0 INSPIRATION\"", screen);
        Assert.Equal(6, UnityEngine.Object.FindObjectsOfType<BuildingButtonPrefab>().Count(zone => zone.displayName.text == "New Zone"));

        Play("click L0C0");
        // Each button is reported as its parent's name plus its label, so the expected array
        // checks both the category grouping and the order the buttons are found in.
        var popup = UnityEngine.Object.FindObjectsOfType<BuildingButtonPrefab>().Select(button => button.transform.parent.name + ":" + button.displayName.text);
        Assert.Equal(new[] { "Houses:Tower", "Houses:House", "Schools:School" }, popup);
    }

    [Fact]
    public void BuildingOnAZoneTintsLocksPaysAndShowsTheBuilding()
    {
        // The terrain colour is read before the click so the popup buttons can be compared with it
        // afterwards.
        Color water = Zone("L0C2").GetComponent<UnityEngine.UI.Image>().color;
        Play("click L0C2");
        Assert.Equal(water, Zone("House").GetComponent<UnityEngine.UI.Image>().color);
        Assert.True(Zone("House").locked.gameObject.activeSelf);
        Assert.True(Zone("Tower").locked.gameObject.activeSelf);
        Assert.False(Zone("School").locked.gameObject.activeSelf);
        Assert.False(Program.Find("House").interactable);

        Assert.Contains("City(Clone)", Play("click Cancel"));
        Play("click L0C0", "click House");
        // After one level is bought from 30 WORKFORCE, the price reads 20; the next test pays that
        // and lands on 0, so the price shows the cost of the next level.
        Assert.Equal(new[] { "House", "1", "20 WF . " }, new[] { Zone("L0C0").displayName.text, Zone("L0C0").number.text, Zone("L0C0").price.text });

        string screen = Play("click L0C1", "click School", "click L1C2");
        // Workforce after the House and the School.
        Assert.Contains("\"5 WORKFORCE\"", screen);
        Assert.False(Zone("House").locked.gameObject.activeSelf);
        Assert.False(Program.Find("House").interactable);
    }

    [Fact]
    public void ClickingABuiltZoneAddsALevelAtAGrowingPrice()
    {
        string screen = Play("click L0C0", "click House", "click L0C0");
        Assert.Equal(new[] { "2", "30 WF . " }, new[] { Zone("L0C0").number.text, Zone("L0C0").price.text });
        Assert.Contains("\"0 WORKFORCE\"", screen);
    }

    [Fact]
    public void BuildingsEarnEverySecond()
    {
        Play("click L0C0", "click House", "click L0C1", "click School");
        // A wait of 0.9 s is still short of the one-second tick.
        Assert.Contains("\"5 WORKFORCE\"", Play("wait 0.9"));

        // The next 0.1 s completes the first second and a further 1 s adds a second tick: 5
        // becomes 7 WORKFORCE and inspiration goes from 0 to 2, one of each per tick.
        string screen = Play("wait 0.1", "wait 1");
        Assert.Contains("\"7 WORKFORCE\"", screen);
        Assert.Contains("\"2 INSPIRATION\"", screen);
    }

    [Fact]
    public void UpgradesPanelListsBuysHidesAndUnlocks()
    {
        string screen = Play("click Upgrades");
        // Removing "\r" makes the multi-line expected text match whatever line endings Screen
        // produces.
        Assert.Contains("Name \"Architecture\"\n        Price \"20 WF . \"\n        Number \"X\"", screen.Replace("\r", ""));
        Assert.Contains("Name \"Protecting my city\"\n        Price \"5 I . \"\n        Number \"P\"", screen.Replace("\r", ""));
        Assert.Contains("Upgrades (yellow)", screen);
        // Festival is not yet available; it becomes interactable once Neighbourhood is unlocked in
        // the achievement test.
        Assert.False(Program.Find("Festival").interactable);

        // Architecture costs 20 of the 30 WORKFORCE, leaves the list, and the Upgrades button
        // loses its yellow.
        screen = Play("click Architecture");
        Assert.DoesNotContain("Architecture", screen);
        Assert.Contains("\"10 WORKFORCE\"", screen);
        Assert.DoesNotContain("(yellow)", screen);

        Assert.Contains("City(Clone)", Play("click Close"));
        Play("click L0C0");
        Assert.False(Zone("Tower").locked.gameObject.activeSelf);
    }

    [Fact]
    public void APatternUnlocksItsAchievementOnce()
    {
        // School on L0C0 sits directly above House on L1C0, and that arrangement unlocks
        // Neighbourhood.
        string screen = Play("click L0C0", "click School", "click L1C0", "click House");
        Assert.Contains("[story] AchievementUnlocked AchievementName=Neighbourhood", output.ToString());
        Assert.Contains("\"15 WORKFORCE\"", screen);

        screen = Play("click Achievements");
        Assert.Contains("\"Neighbourhood\" (green)", screen);
        Assert.Contains("\"Skyline\" (grey)", screen);
        Play("click Close", "click Upgrades");
        Assert.True(Program.Find("Festival").interactable);

        // Two more levels on L1C0 unlock Skyline, while Neighbourhood and FirstCombo still appear
        // only once in the output.
        Play("click Close", "wait 5", "click L1C0", "wait 15", "click L1C0");
        Assert.Contains("AchievementUnlocked AchievementName=Skyline", output.ToString());
        Assert.Equal(1, Count("AchievementUnlocked AchievementName=Neighbourhood"));
        Assert.Equal(1, Count("[story] FirstCombo"));
    }

    [Fact]
    public void ShadowsTakeABuildingAfterAMinuteThenEveryTenSecondsOrTwiceThatWhenProtected()
    {
        // The waits in these commands add up to 60 s: 5, then 54.9, then 0.1.
        Play("click L0C0", "click School", "wait 5", "click Upgrades", "click Protecting my city", "click Close", "click L1C0", "click House");
        Play("wait 54.9");
        Assert.Equal("School", Zone("L0C0").displayName.text);

        string screen = Play("wait 0.1");
        Assert.Equal("Shadow", Zone("L0C0").displayName.text);
        Assert.False(Program.Find("L0C0").interactable);
        Assert.Equal("House", Zone("L1C0").displayName.text);
        Assert.Contains("\"55 INSPIRATION\"", screen);
        // Inspiration stays at 55 for the next 9.9 s once L0C0 has turned to shadow.
        Assert.Contains("\"55 INSPIRATION\"", Play("wait 9.9"));
        Play("wait 0.1");
        Assert.Equal("Shadow", Zone("L1C0").displayName.text);
        // The story block is announced once, even though two buildings have been taken.
        Assert.Equal(1, Count("[story] ShadowInvasion"));

        // In the next city the first takeover comes at 120 s instead of 60.
        Play("click Resurrection", "click Proceed", "click L0C0", "click House", "wait 119.9");
        Assert.Equal("House", Zone("L0C0").displayName.text);
        Play("wait 0.1");
        Assert.Equal("Shadow", Zone("L0C0").displayName.text);
    }

    [Fact]
    public void RunSummaryListsBuildingsUpgradesNewAchievementsAndTheGain()
    {
        Play("click L0C0", "click School", "click L1C0", "click House", "click Upgrades", "click Festival", "click Close");
        // The summary is opened, closed and opened again, yet Ressucitation is counted only once.
        string screen = Play("click Resurrection", "click Close", "click Resurrection");
        Assert.Contains("Line(Clone)\n        Text(Clone) \"School\"\n        Text(Clone) \"1 \"\n        Text(Clone) \"1 I . \"", screen.Replace("\r", ""));
        Assert.Contains("Line(Clone)\n        Text(Clone) \"House\"\n        Text(Clone) \"1 \"\n        Text(Clone) \"1 WF . \"", screen.Replace("\r", ""));
        Assert.Contains("RunUpgrades\n      Text(Clone) \"Festival\"\n    RunAchievements\n      Text(Clone) \"Neighbourhood\"", screen.Replace("\r", ""));
        Assert.Contains("Label \"Proceed to the next City (+ 1 I . 1 WF . )\"", screen);
        // Only the two built zones get a line in the summary.
        Assert.Equal(2, screen.Split("Line(Clone)").Length - 1);
        Assert.Equal(1, Count("[story] Ressucitation"));
    }

    [Fact]
    public void ProceedingStartsTheNextCityKeepingWhatWasEarned()
    {
        Play("click L0C0", "click School", "click L1C0", "click House", "click Upgrades", "click Festival", "click Close", "wait 2");
        string screen = Play("click Resurrection", "click Proceed");
        // Workforce is reset to 30 and the run's gain of 1 is added; inspiration adds its 1 to the
        // 2 earned over the wait.
        Assert.Contains("\"31 WORKFORCE\"", screen);
        Assert.Contains("\"3 INSPIRATION\"", screen);
        Assert.Equal(6, UnityEngine.Object.FindObjectsOfType<BuildingButtonPrefab>().Count(zone => zone.displayName.text == "New Zone"));
        Assert.Contains("[story] FirstNewCity", output.ToString());
        Assert.Contains("Name \"Festival\"", Play("click Achievements", "click Close", "click Upgrades"));
        Assert.Contains("\"Neighbourhood\" (green)", Play("click Close", "click Achievements"));

        Play("click Close", "click L0C0", "click School", "wait 17");
        // EndOfGame has not fired yet; it appears only on the second Proceed.
        Assert.DoesNotContain("EndOfGame", output.ToString());
        Play("click Resurrection", "click Proceed");
        Assert.Contains("[story] NewCity", output.ToString());
        Assert.Contains("[story] EndOfGame", output.ToString());
    }

    [Fact]
    public void SetCityLayoutTakesTheNextLevelElseTheCurrentOneElseFails()
    {
        // The Waves layout has an L0C1 zone but no L1C0, so zone sets differ between layouts.
        string screen = Play("layout EARTH_WAVES");
        Assert.Contains("Waves(Clone)", screen);
        Assert.DoesNotContain("City(Clone)", screen);
        Assert.NotNull(Program.Find("L0C1"));
        Assert.Null(Program.Find("L1C0"));

        Assert.Contains("City(Clone)", Play("layout DEFAULT"));
        // DEFAULT falls back to the current level and logs a warning instead of failing.
        Assert.Contains("Warning: The Key DEFAULT", output.ToString());

        // An unknown layout logs an error with a KeyNotFoundException and keeps the City layout,
        // and the next wait and click still open a popup.
        screen = Play("layout LOS_ATHSHE");
        Assert.Contains("Error: The Key LOS_ATHSHE", output.ToString());
        Assert.Contains("KeyNotFoundException", output.ToString());
        Assert.Contains("City(Clone)", screen);
        Assert.Contains("Popup", Play("wait 1", "click L0C0"));
    }
}
