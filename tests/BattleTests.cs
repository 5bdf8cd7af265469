/*
 * xUnit tests that play the battle scene through the stub engine. Each test opens the start scene
 * with Game.Open, feeds keys, the mouse or touches through the static Input, advances time with
 * Game.Frames or Engine.Frame, and then checks objects, UI texts, health and PlayerPrefs. Input is
 * shared static state, so every key or button a test holds is released before the test ends.
 * Shared helpers find the player, its turret transform and the score board rows, and drop pickups
 * onto a tank.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BattleTests
{
    static GameObject Player => Game.Find("player");

    /// <summary>
    /// The turret transform whose forward the aim tests read, reached by name down the player's
    /// hierarchy.
    /// </summary>
    static Transform Roll => Player.transform.Find("转台").Find("root").Find("roll");

    /// <summary>
    /// Gives the Text of each ScoreBoard child in child order, so index 0 is the top row.
    /// </summary>
    static Text[] Board()
    {
        var board = Game.Find("ScoreBoard").transform;
        return Enumerable.Range(0, board.childCount).Select(i => board.GetChild(i).GetComponent<Text>()).ToArray();
    }

    [Fact]
    public void TheBattleStartsWithTheArenaTanksScoreBoardLivesAndCoins()
    {
        // The third argument seeds PlayerPrefs, and the Coins text must show that stored 30.
        Game.Open("start", false, ("coin", 30));
        var scenery = Game.All("tree(Clone)").Concat(Game.All("stone(Clone)")).Select(g => g.transform.position).ToList();
        // Trees and stones together come to 50, and none stands within 2 units of the origin on x
        // and z, where the player starts.
        Assert.Equal(50, scenery.Count);
        Assert.DoesNotContain(scenery, p => Math.Abs(p.x) < 2 && Math.Abs(p.z) < 2);
        // Both sides are compared as formatted strings, so tiny float differences below the
        // printed precision pass.
        Assert.Equal(new Vector3(0, 1.001f, 0).ToString(), Player.transform.position.ToString());
        for (int i = 1; i <= 5; i++)
            Assert.InRange(Math.Abs(Game.Find("enemy" + i).transform.position.x), 0, 9);
        Assert.Equal(new[] { "player: 0", "enemy1: 0", "enemy2: 0", "enemy3: 0", "enemy4: 0", "enemy5: 0" }, Board().Select(t => t.text));
        Assert.Equal(5, Game.Find("Lives").transform.childCount);
        Assert.Equal("30", Game.Text("Coins"));
    }

    [Fact]
    public void WAndSDriveThePlayerAlongMinusForwardAndForwardAndAAndDTurnIt()
    {
        Game.Open("start");
        Game.Quiet();
        Input.SetKey(KeyCode.W, true);
        Game.Frames(50);
        Input.SetKey(KeyCode.W, false);
        Assert.True(Player.transform.position.z < -2);
        Input.SetKey(KeyCode.S, true);
        Game.Frames(100);
        Input.SetKey(KeyCode.S, false);
        Assert.True(Player.GetComponent<Rigidbody>().velocity.z > 2);
        Input.SetKey(KeyCode.A, true);
        Game.Frames(10);
        Input.SetKey(KeyCode.A, false);
        // Game.Turn gives a signed angle, and the third argument is the number of decimal places
        // compared. Ten frames of A give -16 degrees, or 1.6 a frame, so the 20 frames of D below
        // swing 32 degrees, from -16 to +16.
        Assert.Equal(-16, Game.Turn(0, Player.transform.localEulerAngles.y), 1);
        Input.SetKey(KeyCode.D, true);
        Game.Frames(20);
        Input.SetKey(KeyCode.D, false);
        Assert.Equal(16, Game.Turn(0, Player.transform.localEulerAngles.y), 1);
    }

    /// <summary>
    /// Presses a touch at (300, 300) and holds it deflection pixels higher for frames frames, then
    /// returns the player's speed. Each touch is added for the next frame, so the Began touch is
    /// read by the first Engine.Frame. After each frame the Moved touch is queued again, and the
    /// final Engine.Frame reads the last one.
    /// </summary>
    static float Drive(float deflection, int frames)
    {
        Input.AddTouch(new Touch { position = new Vector2(300, 300), phase = TouchPhase.Began });
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame();
            Input.AddTouch(new Touch { position = new Vector2(300, 300 + deflection), phase = TouchPhase.Moved });
        }
        Engine.Frame();
        return Player.GetComponent<Rigidbody>().velocity.magnitude;
    }

    [Fact]
    public void OnAndroidTheLeftStickDrivesThePlayerWithPowerGrowingWithItsDeflection()
    {
        Game.Open("start", true);
        Game.Quiet();
        float gentle = Drive(1, 100);
        float full = Drive(100, 40);
        // A deflection of 100 must reach a higher speed than a deflection of 1, by more than 1,
        // even though it is held for fewer frames.
        Assert.True(full > gentle + 1);
        Assert.True(Player.transform.position.x > 3);
        // The player faces -x while it has moved toward +x, which agrees with driving along minus
        // forward.
        Assert.Equal(-1, Player.transform.forward.x, 3);
        // Ending the touch releases the stick, and 50 idle frames must take the speed below half.
        Input.AddTouch(new Touch { position = new Vector2(300, 400), phase = TouchPhase.Ended });
        Game.Frames(50);
        Assert.True(Player.GetComponent<Rigidbody>().velocity.magnitude < full / 2);

        full = Drive(-100, 40);
        // A touch on the right side that is only Moved and Ended, with no Began, must fire no
        // shell.
        Input.AddTouch(new Touch { position = new Vector2(900, 400), phase = TouchPhase.Moved });
        Game.Frames(1);
        Input.AddTouch(new Touch { position = new Vector2(900, 400), phase = TouchPhase.Ended });
        Game.Frames(50);
        Assert.Empty(Game.All("player_ballet"));
        Assert.True(Player.GetComponent<Rigidbody>().velocity.magnitude < full / 2);
    }

    [Fact]
    public void TheMouseAimsTheTurretTheArrowsTurnItAndSpaceOrAClickFiresOnceReady()
    {
        Game.Open("start");
        Game.Quiet();
        // Clearing the scenery leaves no tree or stone collider for the mouse ray to meet before
        // the aim point. The next frame runs before the mouse is set.
        foreach (var g in Game.All("tree(Clone)").Concat(Game.All("stone(Clone)"))) UnityEngine.Object.Destroy(g);
        Game.Frames(1);
        Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(5, 0.05f, 5));
        Game.Frames(1);
        var aim = Roll.forward;
        // The target (5, 0.05, 5), seen from a player near the origin, lies at 45 degrees, so x
        // and z are both cos 45, about 0.707. It sits below the turret, so the pitch part looks
        // down.
        Assert.Equal(0.707f, aim.x, 2);
        Assert.Equal(0.707f, aim.z, 2);
        Assert.True(Roll.Find("pitch").forward.y < 0);

        Input.SetKey(KeyCode.Space, true);
        Game.Frames(1);
        var shell = Game.Find("player_ballet");
        Assert.Equal(20, shell.GetComponent<SrcBullat>().demage);
        Game.Frames(25);
        // After 26 frames the gun is still cooling down: its icon is dimmed to alpha 100/256 and
        // the countdown reads 0.5.
        Assert.Equal(100 / 256f, Game.Find("ShutIcon").GetComponent<Image>().color.a, 3);
        Assert.Equal("0.5", Game.Text("ShutTime"));
        Input.SetKey(KeyCode.Space, false);
        // Releasing and pressing Space again during the cooldown must not add a second shell.
        Input.SetKey(KeyCode.Space, true);
        Game.Frames(1);
        Assert.DoesNotContain(Game.All("player_ballet"), g => g != shell);
        Input.SetKey(KeyCode.Space, false);
        Game.Frames(30);
        Input.SetMouseButton(true);
        Game.Frames(1);
        Input.SetMouseButton(false);
        // Exactly one shell exists: the click fired it, and the first shell is gone by now.
        Assert.Single(Game.All("player_ballet"));

        Input.mousePosition = new Vector3(640, 5000, 0);
        Game.Frames(1);
        var before = Roll.forward;
        Input.SetKey(KeyCode.LeftArrow, true);
        Game.Frames(10);
        Input.SetKey(KeyCode.LeftArrow, false);
        // Ten frames of the left arrow turn the turret 18 degrees, or 1.8 a frame.
        Assert.Equal(18, Vector3.Angle(before, Roll.forward), 1);
    }

    [Fact]
    public void OnAndroidTheRightStickAimsAndLettingGoFiresWhenTheGunIsReady()
    {
        Game.Open("start", true);
        Game.Quiet();
        // A touch beginning at (1000, 300), on the right side of the 1280-pixel screen, starts the
        // aiming stick and shows ShutPoint.
        Input.AddTouch(new Touch { position = new Vector2(1000, 300), phase = TouchPhase.Began });
        Game.Frames(1);
        Assert.True(Game.Find("ShutPoint"));
        Input.AddTouch(new Touch { position = new Vector2(1050, 300), phase = TouchPhase.Moved });
        Game.Frames(1);
        // Dragging 50 pixels toward +x turns the turret to face -z.
        Assert.Equal(-1, Roll.forward.z, 2);
        Input.AddTouch(new Touch { position = new Vector2(1050, 300), phase = TouchPhase.Ended });
        Game.Frames(1);
        Assert.Single(Game.All("player_ballet"));
        Assert.False(Game.Find("ShutPoint"));
        Game.Frames(10);

        // A tap that begins and ends without moving leaves no shell: it fired none, and the first
        // shell has gone within the frames in between.
        Input.AddTouch(new Touch { position = new Vector2(1000, 300), phase = TouchPhase.Began });
        Game.Frames(1);
        Input.AddTouch(new Touch { position = new Vector2(1000, 300), phase = TouchPhase.Ended });
        Game.Frames(1);
        Assert.Empty(Game.All("player_ballet"));
    }

    [Fact]
    public void AnEnemyCirclesItsTargetAimsAndHitsItWithinRange()
    {
        Game.Open("start");
        // Only enemy1 is left, so any damage the player takes comes from it.
        for (int i = 2; i <= 5; i++) UnityEngine.Object.Destroy(Game.Find("enemy" + i));
        var enemy = Game.Find("enemy1").transform;
        var start = enemy.position;
        Game.Frames(90);
        Assert.True((enemy.position - start).magnitude > 2);
        // By frame 90 enemy1 has either fired a shell or already hurt the player; 60 more frames
        // must land a hit.
        Assert.True(Game.All("enemy1_ballet").Count > 0 || Game.Health(Player) < 100);
        Game.Frames(60);
        Assert.True(Game.Health(Player) < 100);
    }

    [Fact]
    public void AShellExplodesWhereItHitsAndTheTankLosesTheShootersDamage()
    {
        Game.Open("start");
        Game.Quiet();
        int damage = Game.Find("enemy2").GetComponent<ScrEnemy>().demage;
        Game.Shoot("enemy2", Player);
        Assert.Empty(Game.All("enemy2_ballet"));
        // The small explosion appears within 1 unit of the player, and health drops by exactly
        // enemy2's demage value.
        Assert.InRange((Player.transform.position - Game.Find("BoomSmall(Clone)").transform.position).magnitude, 0, 1);
        Assert.Equal(100 - damage, Game.Health(Player));
    }

    [Fact]
    public void KillingAnEnemyScoresTheShooterSortsTheBoardDropsACoinAndRespawnsTheSlot()
    {
        Game.Open("start");
        Game.Quiet();
        var enemy = Game.Find("enemy3");
        // The player's shots do 20 each, as the health tests show, so five shots take enemy3 from
        // 100 to 0.
        for (int i = 0; i < 5; i++) Game.Shoot("player", enemy);
        Assert.False(enemy);
        Assert.Single(Game.All("BoomBig(Clone)"));
        Assert.Single(Game.All("Coin(Clone)"));
        var rows = Board();
        // The board is sorted by score, so the player's kill, worth 10, puts its row on top.
        Assert.Equal("player: 10", rows[0].text);
        Assert.Equal(0.2f, rows[2].color.g);
        Assert.Equal(0, rows[3].color.r);
        Game.Frames(100);
        Assert.True(Game.Find("enemy3"));
    }

    [Fact]
    public void WithTenEnemiesEnemy10ScoresItsOwnKills()
    {
        Game.Open("start");
        var build = Engine.scenes["start"];
        // Wraps the scene builder so that each later load sets enemyNum to 10 after the normal
        // build.
        Engine.scenes["start"] = () => { build(); Game.Manager.enemyNum = 10; };
        // Reloads the scene for each victim, so the board starts from zero again. Enemy10 shoots
        // until the tank is destroyed and must top the board with 10 in both rounds.
        foreach (var name in new[] { "enemy3", "player" })
        {
            Engine.Load("start");
            Game.Frames(1);
            Game.Quiet();
            var tank = Game.Find(name);
            while (tank) Game.Shoot("enemy10", tank);
            Assert.Equal("enemy10: 10", Board()[0].text);
        }
    }

    [Fact]
    public void ThePlayerRespawnsTwoSecondsAfterItsDeathAndTheLivesShownDrop()
    {
        Game.Open("start");
        Game.Quiet();
        // Stops shooting as soon as the player is gone, so no more than one big explosion is made.
        for (int i = 0; i < 10 && Player; i++) Game.Shoot("enemy1", Player);
        Assert.Single(Game.All("BoomBig(Clone)"));
        Assert.Equal("enemy1: 10", Board()[0].text);
        // A player's death drops no coin, unlike an enemy's.
        Assert.Empty(Game.All("Coin(Clone)"));
        Game.Frames(98);
        // The player is still gone after 98 frames and back after 102, which brackets its respawn
        // delay.
        Assert.False(Player);
        Game.Frames(4);
        Assert.True(Player);
        // One life is used, so the Lives row drops from 5 icons to 4.
        Assert.Equal(4, Game.Find("Lives").transform.childCount);
    }

    /// <summary>
    /// Creates a copy of the prefab at the tank's position, then runs one frame so that the physics
    /// step can report the overlap and the pickup acts.
    /// </summary>
    static GameObject Put(GameObject prefab, GameObject where)
    {
        var copy = UnityEngine.Object.Instantiate(prefab, where.transform.position, Quaternion.identity);
        Game.Frames(1);
        return copy;
    }

    [Fact]
    public void PickupsAppearEveryGainToolTimeUpToToolsTotalNum()
    {
        Game.Open("start");
        Game.Quiet();
        var tools = Game.Find("Tools").transform;
        // No pickup by frame 490 and one by frame 510, so the first one appears in between.
        Game.Frames(490);
        Assert.Equal(0, tools.childCount);
        Game.Frames(20);
        Assert.Equal(1, tools.childCount);
        // With a cap of 1, the pickup already there blocks any new ones over the next 510 frames.
        Game.Manager.toolsTotalNum = 1;
        Game.Frames(510);
        Assert.Equal(1, tools.childCount);
    }

    [Fact]
    public void HealthPickupsHealTwentyUpToAHundred()
    {
        Game.Open("start");
        Game.Quiet();
        // The player shoots itself once: 100 - 20 = 80. A heal brings it to 100, and a second heal
        // stays at 100.
        Game.Shoot("player", Player);
        Assert.Equal(80, Game.Health(Player));
        Put(Game.Manager.tools[0], Player);
        Assert.Equal(100, Game.Health(Player));
        Put(Game.Manager.tools[0], Player);
        Assert.Equal(100, Game.Health(Player));
        var enemy = Game.Find("enemy1");
        // An enemy shot to 80 and healed twice reaches 100, not 120.
        Game.Shoot("player", enemy);
        Put(Game.Manager.tools[0], enemy);
        Put(Game.Manager.tools[0], enemy);
        Assert.Equal(100, Game.Health(enemy));
    }

    [Fact]
    public void AHeartGivesThePlayerOneMoreLifeUpToTheCapAndAnEnemyOnlyUsesItUp()
    {
        Game.Open("start");
        Game.Quiet();
        // (10.5, 1, 0) lies in the kill zone, so the player dies; 102 frames let it respawn with 4
        // lives left.
        Player.transform.position = new Vector3(10.5f, 1, 0);
        Game.Frames(102);
        var lives = Game.Find("Lives").transform;
        Assert.Equal(4, lives.childCount);
        Put(Game.Manager.tools[1], Player);
        Assert.Equal(5, lives.childCount);
        Put(Game.Manager.tools[1], Player);
        Assert.Equal(5, lives.childCount);
        // An enemy picks up the heart and uses it up, but the player's lives stay at their cap of
        // 5.
        Put(Game.Manager.tools[1], Game.Find("enemy1"));
        Assert.Empty(Game.All("Heart(Clone)"));
        Assert.Equal(5, lives.childCount);
    }

    [Fact]
    public void TheShieldBlocksDamageForItsTimeWithItsBubbleAndTheCountdown()
    {
        Game.Open("start");
        Game.Quiet();
        Put(Game.Manager.tools[2], Player);
        Game.Frames(1);
        Assert.True(Player.transform.Find("toolDefuseBound(Clone)"));
        Assert.Equal(1, Game.Find("DefuseIcon").GetComponent<Image>().color.a);
        Assert.Equal("10.0", Game.Text("DefuseTime"));
        // Shots at the shielded player, and at the shielded enemy2, do no damage.
        Game.Shoot("enemy1", Player);
        Assert.Equal(100, Game.Health(Player));
        var enemy = Game.Find("enemy2");
        Put(Game.Manager.tools[2], enemy);
        Game.Shoot("player", enemy);
        Assert.Equal(100, Game.Health(enemy));

        // After 500 more frames the shield has run out: the bubble is gone, the icon is dim, and a
        // shot does 20 again.
        Game.Frames(500);
        Assert.False(Player.transform.Find("toolDefuseBound(Clone)"));
        Assert.Equal(100 / 256f, Game.Find("DefuseIcon").GetComponent<Image>().color.a, 3);
        Game.Shoot("player", enemy);
        Assert.Equal(80, Game.Health(enemy));

        var shield = Put(Game.Manager.tools[2], Player);
        // The player is sent into the kill zone while a fresh shield pickup lies there. After two
        // frames the pickup is gone and the icon is dim again.
        Player.transform.position = new Vector3(0, 1, 10.5f);
        Game.Frames(2);
        Assert.False(shield);
        Assert.Equal(100 / 256f, Game.Find("DefuseIcon").GetComponent<Image>().color.a, 3);
    }

    [Fact]
    public void TheDamagePickupDoublesDamageForItsTimeThenRestoresIt()
    {
        Game.Open("start");
        Game.Quiet();
        Put(Game.Manager.tools[3], Player);
        Game.Frames(1);
        Assert.Equal(40, Player.GetComponent<TankControlor>().demage);
        Assert.Equal(1, Game.Find("DemageIcon").GetComponent<Image>().color.a);
        Assert.Equal("10.0", Game.Text("DemageTime"));
        Game.Shoot("player", Game.Find("enemy1"));
        // Doubled damage 40 leaves enemy1 at 100 - 40 = 60, and a second pickup doubles it again
        // to 80.
        Assert.Equal(60, Game.Health(Game.Find("enemy1")));
        Put(Game.Manager.tools[3], Player);
        Assert.Equal(80, Player.GetComponent<TankControlor>().demage);
        Game.Frames(510);
        // Once the time runs out, damage returns to the base 20, not to the 40 in force before the
        // second pickup.
        Assert.Equal(20, Player.GetComponent<TankControlor>().demage);
        Assert.Equal(100 / 256f, Game.Find("DemageIcon").GetComponent<Image>().color.a, 3);
    }

    [Fact]
    public void ACoinAddsToTheStoredCoinsWhenThePlayerTakesItAndAnEnemyOnlyTakesItAway()
    {
        Game.Open("start", false, ("coin", 5));
        Game.Quiet();
        var coin = Game.Find("enemy1").GetComponent<ScrEnemy>().coin;
        Put(coin, Player);
        // Taking the coin adds 10 to the stored 5, which gives 15. Enemy1 taking a coin only
        // removes it.
        Assert.Equal(15, PlayerPrefs.GetInt("coin"));
        Assert.Equal("15", Game.Text("Coins"));
        Put(coin, Game.Find("enemy1"));
        Assert.Empty(Game.All("Coin(Clone)"));
        Assert.Equal(15, PlayerPrefs.GetInt("coin"));
    }

    /// <summary>
    /// Sends the player into the kill zone five times, waiting 102 frames after each one, which
    /// uses every life.
    /// </summary>
    static void LoseAllLives()
    {
        for (int i = 0; i < 5; i++)
        {
            Player.transform.position = new Vector3(10.5f, 1, 0);
            Game.Frames(102);
        }
    }

    [Fact]
    public void LosingTheLastLifeShowsGameOverStoresTheHighestScoreAndEndGoesBackToTheGarage()
    {
        Game.Open("start");
        Game.Quiet();
        // A single addScore gives 10, which is the score shown at game over and stored as the
        // highest.
        Game.Manager.addScore();
        LoseAllLives();
        Assert.True(Game.Find("GameOver"));
        Assert.Equal("得分：10", Game.Text("Score"));
        Assert.Equal(10, PlayerPrefs.GetInt("highest_score"));
        Game.Press("GameManager", "OnGameoverEndClicked");
        Game.Frames(1);
        Assert.Equal("10", Game.Text("HighestScore"));
    }

    [Fact]
    public void ContinueAfterGameOverRefillsTheLivesAndAHigherStoredScoreStays()
    {
        Game.Open("start", false, ("highest_score", 50));
        Game.Quiet();
        Game.Manager.addScore();
        LoseAllLives();
        // The stored 50 is higher than the 10 scored, so it stays.
        Assert.Equal(50, PlayerPrefs.GetInt("highest_score"));
        Game.Press("GameManager", "OnGameoverContinueClicked");
        Assert.True(Player);
        Assert.False(Game.Find("GameOver"));
        Assert.Equal(5, Game.Find("Lives").transform.childCount);
    }

    [Fact]
    public void TheCameraFollowsThePlayerAndTheMusicPlaysOn()
    {
        Game.Open("start");
        Game.Quiet();
        var camera = Game.Find("MainCamera");
        Assert.True(camera.GetComponent<AudioSource>().isPlaying);
        Input.SetKey(KeyCode.W, true);
        Game.Frames(50);
        Input.SetKey(KeyCode.W, false);
        Game.Frames(100);
        var offset = camera.transform.position - Player.transform.position;
        Assert.True(Player.transform.position.z < -3);
        // After 100 frames of settling, the camera sits about 10 units toward -x of the player,
        // with the same z to within 0.2.
        Assert.InRange(offset.x, -10.2f, -9.8f);
        Assert.InRange(offset.z, -0.2f, 0.2f);
        Game.Frames(300);
        Assert.True(camera.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void PDControlorAddsTheProportionalAndTheDerivativeTerms()
    {
        // The numbers fit an error equal to the second argument minus the first, with the previous
        // error starting at 0: 6·1 + 12·(1 − 0) = 18, then 6·0.5 + 12·(0.5 − 1) = 3 − 6 = −3.
        var pd = new PDControlor(6, 12);
        Assert.Equal(18, pd.output(0, 1));
        Assert.Equal(-3, pd.output(0.5f, 1));
    }

    [Fact]
    public void TheKillZoneDestroysATankThatTouchesItAndItsSlotRespawns()
    {
        Game.Open("start");
        Game.Quiet();
        var enemy = Game.Find("enemy4");
        // (0, 1, 10.5) lies in the kill zone: one frame destroys enemy4, and its slot is filled
        // again within 100 frames.
        enemy.transform.position = new Vector3(0, 1, 10.5f);
        Game.Frames(1);
        Assert.False(enemy);
        Game.Frames(100);
        Assert.True(Game.Find("enemy4"));
    }

    [Fact]
    public void ShowDebugInfoShowsItsText()
    {
        Game.Open("start");
        Game.Find("GameManager").SendMessage("showDebugInfo", "fps 50");
        Assert.Equal("fps 50", Game.Text("Debug"));
    }
}
