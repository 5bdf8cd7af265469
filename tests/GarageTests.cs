/*
 * Drives the garage scene through Game: stored coins and score, browsing, buying, starting a game,
 * quitting, and the preview's spin. Prefs passed to Game.Open seed PlayerPrefs, and each Open
 * clears them first. Each button is pressed by sending its method name, followed by one frame.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

public class GarageTests
{
    [Fact]
    public void EnteringShowsTheHighestScoreAndTheStoredCoins()
    {
        Game.Open("001", false, ("highest_score", 42), ("coin", 55));
        Assert.Equal("42", Game.Text("HighestScore"));
        Assert.Equal("55", Game.Text("Coins"));

        // Opening again deletes all prefs, so both counters fall back to 0.
        Game.Open("001");
        Assert.Equal("0", Game.Text("HighestScore"));
        Assert.Equal("0", Game.Text("Coins"));
    }

    [Fact]
    public void BrowsingReplacesThePreviewAndShowsTheTanksData()
    {
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        Game.Open("001");
        var first = Game.Find("TankShow");
        Assert.False(Game.Shown("Lock"));

        Game.Press("Garage", "OnRightClicked");
        // The old preview is destroyed, and only one preview object remains.
        Assert.False(first);
        Assert.Single(Game.All("TankShow"));
        Assert.Equal("100", Game.Text("Price"));
        Assert.True(Game.Shown("Lock"));
        // Each bar's x scale is the tank's stat over the largest value, e.g. power 1200 / 1500 =
        // 0.8.
        Assert.Equal(1200f / 1500, Game.Find("Power").transform.localScale.x, 3);
        Assert.Equal(25f / 30, Game.Find("Demage").transform.localScale.x, 3);
        Assert.Equal(3f / 3.5f, Game.Find("ShutRange").transform.localScale.x, 3);
        Assert.Equal(0.6f / 0.8f, Game.Find("ShutTime").transform.localScale.x, 3);
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
    }

    [Fact]
    public void BrowsingHoldsAtBothEnds()
    {
        Game.Open("001");
        // Four presses from the first tank stop on the last one, price 300. Four presses back stop
        // on the first one, price 0.
        for (int i = 0; i < 4; i++) Game.Press("Garage", "OnRightClicked");
        Assert.Equal("300", Game.Text("Price"));
        for (int i = 0; i < 4; i++) Game.Press("Garage", "OnLeftClicked");
        Assert.Equal("0", Game.Text("Price"));
        Assert.Single(Game.All("TankShow"));
    }

    [Fact]
    public void BuyingATankSpendsItsPriceAndUnlocksIt()
    {
        Game.Open("001", false, ("coin", 150));
        Game.Press("Garage", "OnRightClicked");
        // 150 coins minus the price of 100 leaves 50, both in prefs and on screen.
        Game.Press("Garage", "OnBuyClicked");
        Assert.Equal(50, PlayerPrefs.GetInt("coin"));
        Assert.Equal("50", Game.Text("Coins"));
        Assert.True(SrcGame.getTankOwned("tank1"));
        Assert.False(Game.Shown("Lock"));
    }

    [Fact]
    public void BuyingIsRefusedWithTooFewCoinsOrAnOwnedTankAndTheWarningHides()
    {
        Game.Open("001", false, ("coin", 100));
        Game.Press("Garage", "OnRightClicked");
        Game.Press("Garage", "OnBuyClicked");
        Assert.Equal("金币不足", Game.Text("Warning"));
        Assert.Equal(100, PlayerPrefs.GetInt("coin"));
        Assert.False(SrcGame.getTankOwned("tank1"));

        Game.Press("Garage", "OnLeftClicked");
        Game.Press("Garage", "OnBuyClicked");
        Assert.Equal("已拥有该坦克", Game.Text("Warning"));
        // The warning is still shown 95 frames later and hidden by 105.
        Game.Frames(95);
        Assert.True(Game.Shown("Warning"));
        Game.Frames(10);
        Assert.False(Game.Shown("Warning"));
    }

    [Fact]
    public void StartingWithAnOwnedTankPlaysThatTank()
    {
        // Ownership is stored as the string "True".
        Game.Open("001", false, ("owned_tank1", "True"));
        Game.Press("Garage", "OnRightClicked");
        Game.Press("Garage", "startGame");
        Assert.Equal(1, PlayerPrefs.GetInt("now_tank"));
        // The garage closes in the press frame. The player exists only after the next frame.
        Assert.False(Game.Find("Garage"));
        Game.Frames(1);
        var player = Game.Find("player");
        Assert.Equal(1200, player.GetComponent<TankControlor>().P);
        Assert.Equal(25, player.GetComponent<TankControlor>().demage);
        Assert.Equal(0.8f, player.transform.Find("转台").GetComponent<SrcRoll>().shutTime);
    }

    [Fact]
    public void StartingWithALockedTankWarnsAndStaysInTheGarage()
    {
        Game.Open("001");
        Game.Press("Garage", "OnRightClicked");
        Game.Press("Garage", "startGame");
        // The refusal leaves the selection unsaved: now_tank stays 0.
        Game.Frames(1);
        Assert.Equal("请使用已解锁的坦克", Game.Text("Warning"));
        Assert.True(Game.Find("Garage"));
        Assert.Equal(0, PlayerPrefs.GetInt("now_tank"));
    }

    [Fact]
    public void QuitEndsTheHost()
    {
        PlayerPrefs.DeleteAll();
        var console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        // The scripted console input quits through the garage. The "show" after it gets no output,
        // so the captured output must be empty.
        Console.SetIn(new StringReader("press Garage quitGame\nshow\n"));
        try
        {
            Program.Main(new string[0]);
        }
        finally
        {
            // The real console output is restored even if Main throws.
            Console.SetOut(console);
        }
        Assert.Equal("", output.ToString());
    }

    [Fact]
    public void ThePreviewSpinsAndTurnsByAMouseOrRightHalfTouchDrag()
    {
        Game.Open("001");
        var preview = Game.Find("TankShow").transform;
        float before = preview.localEulerAngles.y;
        // Returns the signed change in degrees since the last call. It stores the new angle in
        // before as it goes.
        float Turned() => Game.Turn(before, (before = preview.localEulerAngles.y));

        Game.Frames(10);
        // Idle spin turns -0.9 degrees per frame, so 10 frames give -9.
        Assert.Equal(-9, Turned(), 2);

        Input.mousePosition = new Vector3(600, 300, 0);
        Input.SetMouseButton(true);
        Game.Frames(1);
        // Discards the press frame, so the next reading holds only the drag.
        Turned();
        Input.mousePosition = new Vector3(610, 300, 0);
        Game.Frames(1);
        Input.SetMouseButton(false);
        // A 10-pixel rightward mouse drag turns -10 degrees in its frame, with no idle spin added.
        Assert.Equal(-10, Turned(), 2);

        Input.AddTouch(new Touch { position = new Vector2(1000, 300), phase = TouchPhase.Began });
        Game.Frames(1);
        Turned();
        Input.AddTouch(new Touch { position = new Vector2(1010, 300), phase = TouchPhase.Moved });
        Game.Frames(1);
        Assert.Equal(-10, Turned(), 2);

        // A touch drag on the left half does not turn the preview. Only the idle -0.9 degrees
        // remains.
        Input.AddTouch(new Touch { position = new Vector2(300, 300), phase = TouchPhase.Moved });
        Game.Frames(1);
        Assert.Equal(-0.9f, Turned(), 2);
    }
}
