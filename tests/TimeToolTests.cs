/*
 * Points persistentDataPath at a new folder, initializes TimeTool and saves the leave time, then
 * initializes again and expects to read that time back.
 */
using System;
using Hotfix;
using UnityEngine;
using Xunit;

public class TimeToolTests
{
    // The offline reward reads the leave time that the last run saved.
    [Fact]
    public void LeaveTimeSurvivesARestart()
    {
        Application.persistentDataPath = Game.NewDataFolder();
        TimeTool.Init(null);
        Assert.Equal(TimeTool.GetStartTime(), TimeTool.GetLeaveTime());
        var before = TimeTool.GetServerDateTimeNow();
        TimeTool.SaveLeaveTime();
        var saved = TimeTool.GetServerDateTimeNow();

        Application.persistentDataPath = Application.persistentDataPath;
        TimeTool.Init(null);
        // The two clock readings taken around the save bracket the stored time.
        Assert.InRange(TimeTool.GetLeaveTime(), before, saved);
    }
}
