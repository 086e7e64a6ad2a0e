using System;
using System.Collections.Generic;
using System.Linq;
using Evnenix.Common.Social;
using GooglePlayGames;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 14, the device part: reminders are scheduled on the device when the app goes to the
/// background (TimerData.OnApplicationPause through NotificationController) and cancelled when it
/// comes back or starts again.
/// </summary>
public class DeviceNotificationTests : IDisposable
{
    readonly GameHost host = new GameHost();

    public DeviceNotificationTests() { LocalNotification.Scheduled.Clear(); }

    public void Dispose() { host.Dispose(); PlayGamesPlatform.Reset(); LocalNotification.Scheduled.Clear(); }

    static GameConfiguration Conf { get { return GameController.Instance.Configuration; } }

    /// <summary>A launch; the scene's controller sets the game and the social manager up, as the menus do, and a frame runs.</summary>
    void Launch()
    {
        host.Launch();
        Assert.NotNull(GameController.Instance);
        Assert.NotNull(SocialManager.Instance);
        FrameLoop.Step();
    }

    /// <summary>The player past the tutorial missions: two cutscenes done, the third mission's timer running.</summary>
    static void ReachThirdMission()
    {
        PlayerDataManager p = PlayerDataManager.Instance;
        p.GetNextMission(Conf);
        p.UnlockNextMission(Conf);
        p.GetNextMission(Conf);
        Assert.Equal(2, p.missionID);
        Assert.Equal(PlayerDataManager.MissionState.WaitingForTimer, p.StateOfMission);
    }

    static List<string> Texts(string key)
    {
        return Enumerable.Range(0, 3).Select(i => LanguageManager.Get(key + i)).ToList();
    }

    [Fact]
    public void Pause_SchedulesTheReminders_AndResumeCancelsThem()
    {
        Launch();
        ReachThirdMission();

        FrameLoop.Pause(true);

        List<LocalNotification.ScheduledNotification> all = LocalNotification.Scheduled.Values.OrderBy(n => n.id).ToList();
        Assert.All(all, n => Assert.Equal("Pizzeria", n.title));
        Assert.Equal(Enumerable.Range(0, all.Count), all.Select(n => n.id));
        // The new mission when its timer ends, first; the week's reminder last, with sound.
        Assert.Equal("A new mission is ready!", all[0].message);
        Assert.InRange(all[0].delaySeconds, Conf.Missions[2].TimeToUnlock - 2, Conf.Missions[2].TimeToUnlock);
        LocalNotification.ScheduledNotification week = all[all.Count - 1];
        Assert.Contains(week.message, Texts("NOTIFICATION_WEEK_"));
        Assert.InRange(week.delaySeconds, 7 * 86400 - 2, 7 * 86400);
        Assert.True(week.sound);
        LocalNotification.ScheduledNotification twoDays = all[all.Count - 2];
        Assert.Contains(twoDays.message, Texts("NOTIFICATION_2DAY_"));
        Assert.InRange(twoDays.delaySeconds, 2 * 86400 - 2, 2 * 86400);
        Assert.False(twoDays.sound);
        Assert.Equal(all.Select(n => n.message), PlayerDataManager.Instance.LocalNotifications);
        // Between them, maybe the pizzeria's profit in an hour (or in 15 minutes) and the next day's.
        List<string> texts = Texts("NOTIFICATION_1DAY_").Concat(Texts("NOTIFICATION_2DAY_")).Concat(Texts("NOTIFICATION_WEEK_")).ToList();
        texts.Add(LanguageManager.Get("NOTIFICATION_NEWMISSION"));
        texts.Add(LanguageManager.Get("NOTIFICATION_1HOUR", PlayerDataManager.Instance.PredictProfifImprovements(Conf, 4)));
        texts.Add(LanguageManager.Get("NOTIFICATION_1HOUR", PlayerDataManager.Instance.PredictProfifImprovements(Conf, 1)));
        Assert.All(all, n => Assert.Contains(n.message, texts));

        FrameLoop.Pause(false);

        Assert.Empty(LocalNotification.Scheduled);
        Assert.Empty(PlayerDataManager.Instance.LocalNotifications);
        Assert.Empty(LanguageManager.NotFoundedKeys);
        GameHost.AssertNoErrors();
    }

    /// <summary>The phone kills the app while it is in the background: the next launch cancels what that pause scheduled.</summary>
    [Fact]
    public void KilledInTheBackground_TheNextLaunchCancelsTheReminders()
    {
        Launch();
        ReachThirdMission();
        GameController.Instance.Save();
        FrameLoop.Pause(true);
        Assert.NotEmpty(LocalNotification.Scheduled);

        Launch();

        Assert.Empty(LocalNotification.Scheduled);
        GameHost.AssertNoErrors();
    }

    /// <summary>The tutorial missions (0 and 1) get no reminders.</summary>
    [Fact]
    public void DuringTheTutorialMissions_PauseSchedulesNothing()
    {
        Launch();
        PlayerDataManager.Instance.GetNextMission(Conf);

        FrameLoop.Pause(true);

        Assert.Empty(LocalNotification.Scheduled);
    }
}
