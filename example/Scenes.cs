// The host's share of the engine's work: builds scenes "001" and "start" from the project's own classes,
// with blank placeholder art and the values that Unity's inspector would hold.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    public static void Register()
    {
        Engine.scenes["001"] = Garage;
        Engine.scenes["start"] = Battle;
    }

    static GameObject Make(string name, Transform parent, Vector3 position, params Type[] types)
    {
        var go = new GameObject(name, types);
        // A null parent leaves the object at the root. The position is set after parenting, so it
        // is local to the parent.
        if (parent) go.transform.SetParent(parent);
        go.transform.localPosition = position;
        return go;
    }

    static T UI<T>(string name, Transform parent, float width = 160, float height = 30) where T : Component
    {
        // Because RectTransform is among the types, the object's transform is a RectTransform and
        // this cast holds.
        var go = Make(name, parent, default, typeof(RectTransform), typeof(T));
        ((RectTransform)go.transform).sizeDelta = new Vector2(width, height);
        return go.GetComponent<T>();
    }

    /// <summary>A blank box that can be seen and touched.</summary>
    static GameObject Box(string name, Vector3 size, params Type[] types)
    {
        // Always at the root. The collider and the renderer get the same size, so the box that is
        // seen is the box that is hit.
        var go = Make(name, null, default, types.Concat(new[] { typeof(Collider), typeof(Renderer) }).ToArray());
        go.GetComponent<Collider>().size = go.GetComponent<Renderer>().size = size;
        return go;
    }

    /// <summary>As many tanks as tank_data.xml holds: tank0, tank1, ...</summary>
    static int TankCount()
    {
        int n = 0;
        while (SrcGame.getTankDataInt("tank" + n, "power") > 0) n++;
        return n;
    }

    static void Garage()
    {
        Make("Camera", null, new Vector3(0, 2, -6), typeof(Camera)).transform.LookAt(new Vector3(0, 0.5f, 0));
        var canvas = Make("Canvas", null, default, typeof(RectTransform)).transform;
        var game = Make("Garage", null, default, typeof(SrcGame)).GetComponent<SrcGame>();
        game.scoreText = UI<Text>("HighestScore", canvas);
        game.coinText = UI<Text>("Coins", canvas);
        game.tankPrice = UI<Text>("Price", canvas);
        game.powerImage = UI<Image>("Power", canvas, 200, 20);
        game.demageImage = UI<Image>("Demage", canvas, 200, 20);
        game.shutRangeImage = UI<Image>("ShutRange", canvas, 200, 20);
        game.shutTimeImage = UI<Image>("ShutTime", canvas, 200, 20);
        game.imageLenghMax = 1;
        game.lockImage = UI<Image>("Lock", canvas, 64, 64);
        game.waring = UI<Text>("Warning", canvas);
        game.waringTime = 2;
        // One prefab for each tank counted, named tank0, tank1, ... in that order.
        game.tanks = Enumerable.Range(0, TankCount())
            .Select(i => Engine.Prefab(Box("tank" + i, new Vector3(1.5f, 1, 2), typeof(SrcTankRotate)))).ToList();
    }

    static void Battle()
    {
        var ui = Make("UI", null, default, typeof(RectTransform)).transform;
        Make("Bloods", ui, default, typeof(RectTransform));
        var camera = Make("MainCamera", null, new Vector3(-10, 15, 0), typeof(Camera), typeof(AudioSource), typeof(MainCamera)).GetComponent<MainCamera>();
        camera.cameraPositionDiff = new Vector3(-10, 15, 0);
        camera.audioList = new List<AudioClip> { new AudioClip("music0", 5), new AudioClip("music1", 8) };
        // The plane spans -10..10 in x and z. The walls below span 11..13 out from it and are 24
        // long, so they meet at the corners.
        var plane = Box("Plane", new Vector3(20, 0.1f, 20));
        // The kill zone: a wall just off each edge of the plane, high enough to stop shells too.
        for (int i = 0; i < 4; i++)
            Box("Deep", i < 2 ? new Vector3(2, 40, 24) : new Vector3(24, 40, 2), typeof(SrcDeep)).transform.position =
                i < 2 ? new Vector3(i == 0 ? -12 : 12, 0, 0) : new Vector3(0, 0, i == 2 ? -12 : 12);
        var shutObj = Make("ShutObj", null, default).transform;
        Make("ShutRange", shutObj, default, typeof(Renderer)).GetComponent<Renderer>().size = new Vector3(1, 0, 1);
        var input = Make("InputManager", null, default, typeof(SrcInput)).GetComponent<SrcInput>();
        input.leftAxis = Stick("LeftStick", ui);
        input.rightAxis = Stick("RightStick", ui);
        input.shutPoint = Make("ShutPoint", shutObj, default).transform;
        // Tanks must exist and be active here, because GameObject.Find below only returns active
        // objects.
        Make("Tanks", null, default);
        Make("Tools", null, default);

        var gm = Make("GameManager", null, default, typeof(GameManager)).GetComponent<GameManager>();
        gm.tree = Engine.Prefab(Box("tree", new Vector3(0.6f, 2, 0.6f)));
        gm.stone = Engine.Prefab(Box("stone", new Vector3(1, 0.6f, 1)));
        gm.plane = plane;
        gm.tanks = GameObject.Find("Tanks");
        gm.scoreContant = Make("ScoreBoard", ui, default, typeof(RectTransform));
        gm.scoreText = UI<Text>("ScoreText", null);
        Engine.Prefab(gm.scoreText.gameObject);
        gm.lifeList = Make("Lives", ui, default, typeof(RectTransform)).transform;
        gm.lifeLeftImage = UI<Image>("Life", null, 80, 80).rectTransform;
        Engine.Prefab(gm.lifeLeftImage.gameObject);
        gm.shutImage = UI<Image>("ShutIcon", ui, 64, 64);
        gm.shutText = UI<Text>("ShutTime", ui);
        gm.demageImage = UI<Image>("DemageIcon", ui, 64, 64);
        // 100/256 is about 0.39.
        gm.setDemageImageAlpha(100 / 256f);
        gm.demageText = UI<Text>("DemageTime", ui);
        gm.defuseImage = UI<Image>("DefuseIcon", ui, 64, 64);
        gm.setDefuseImageAlpha(100 / 256f);
        gm.defuseText = UI<Text>("DefuseTime", ui);
        gm.gameoverPanel = Make("GameOver", ui, default, typeof(RectTransform));
        gm.gameoverScoreText = UI<Text>("Score", gm.gameoverPanel.transform);
        // Hidden only after its Score text is made. While the panel is hidden, that text also
        // counts as inactive.
        gm.gameoverPanel.SetActive(false);
        gm.debugText = UI<Text>("Debug", ui);
        gm.coinText = UI<Text>("Coins", ui);

        var demage = Pickup("Demage", typeof(SrcDemage));
        demage.GetComponent<SrcDemage>().demageTime = 10;
        var shield = Pickup("Defuse", typeof(SrcDeffuse));
        shield.GetComponent<SrcDeffuse>().defuseBound = Engine.Prefab(Make("toolDefuseBound", null, default, typeof(Renderer))).transform;
        gm.tools = new List<GameObject> { Pickup("Health", typeof(SrcHealth)), Pickup("Heart", typeof(SrcHeart)), shield, demage };

        var bar = UI<Image>("Blood", null, 100, 10);
        // The bar's script points at its own Image. Instantiate remaps references inside the
        // copied hierarchy, so each copy's bloodView is the copy's own image.
        bar.gameObject.AddComponent<SrcBlood>().bloodView = bar;
        var blood = Engine.Prefab(bar.gameObject).transform;
        var boom = Engine.Prefab(Make("BoomBig", null, default, typeof(SrcBoomBig_1))).transform;
        // The explosion is set on the shell before it becomes a prefab, so every copy of the
        // bullet carries it.
        var shell = Box("Shell", new Vector3(0.2f, 0.2f, 0.2f), typeof(Rigidbody), typeof(SrcBullat));
        shell.GetComponent<SrcBullat>().explosion = Engine.Prefab(Make("BoomSmall", null, default, typeof(SrcBoomSmall)));
        var bullet = Engine.Prefab(shell).GetComponent<Rigidbody>();
        var coin = Pickup("Coin", typeof(SrcCoin));
        int tankCount = TankCount();
        // Players and enemies share the same blood, boom, bullet and coin templates, with one
        // prefab of each kind per tank type.
        gm.playerPrefabs = Enumerable.Range(0, tankCount).Select(i => Tank(i, true, blood, boom, bullet, coin)).ToList();
        gm.enemyPrefabs = Enumerable.Range(0, tankCount).Select(i => Tank(i, false, blood, boom, bullet, coin)).ToList();
    }

    static RectTransform Stick(string name, Transform ui)
    {
        var stick = UI<Image>(name, ui, 200, 200).rectTransform;
        UI<Image>("Knob", stick, 60, 60);
        return stick;
    }

    static GameObject Pickup(string name, Type script)
    {
        var go = Box(name, new Vector3(0.8f, 0.8f, 0.8f), script);
        go.GetComponent<Collider>().isTrigger = true;
        return Engine.Prefab(go);
    }

    /// <summary>A tank: body, BloodPos, the turret "转台" with its bones root/roll/pitch and the emitter.
    /// roll's local X points down, so that it turns the gun about the vertical; pitch tilts it about its Y.</summary>
    static GameObject Tank(int type, bool player, Transform blood, Transform boom, Rigidbody bullet, GameObject coin)
    {
        var tank = Box("tank" + type, new Vector3(1.5f, 1, 2), typeof(Rigidbody), typeof(AudioSource), player ? typeof(TankControlor) : typeof(ScrEnemy));
        var body = tank.GetComponent<Rigidbody>();
        // Nothing in the physics step holds a body up, so with gravity the tank would sink through
        // the plane.
        body.useGravity = false;
        (body.mass, body.drag) = player ? (1f, 2f) : (25f, 2.5f);
        Make("BloodPos", tank.transform, new Vector3(0, 1, 0));
        var turret = Make("转台", tank.transform, new Vector3(0, 0.5f, 0), typeof(AudioSource));
        var roll = Make("roll", Make("root", turret.transform, default).transform, default).transform;
        var pitch = Make("pitch", roll, default).transform;
        var emitter = Make("emitter", pitch, new Vector3(0, 0, 1.5f));
        // Euler(0, 0, -90) turns local X (1, 0, 0) into (0, -1, 0).
        roll.localRotation = Quaternion.Euler(new Vector3(0, 0, -90));
        // One clip object is shared by the hull and the turret.
        tank.GetComponent<AudioSource>().clip = turret.GetComponent<AudioSource>().clip = new AudioClip("shot", 0.5f);
        if (player)
        {
            var control = tank.GetComponent<TankControlor>();
            (control.bloodView, control.selfBoom) = (blood, boom);
            var gun = turret.AddComponent<SrcRoll>();
            (gun.emmiter, gun.bullat, gun.bone, gun.tank) = (emitter, bullet, turret, tank);
            (gun.rollSpeed, gun.pitchSpeed, gun.pitchRange) = (90, 30, new Vector2(-30, 15));
        }
        else
        {
            var enemy = tank.GetComponent<ScrEnemy>();
            (enemy.bloodView, enemy.selfBoom, enemy.bullet, enemy.coin) = (blood, boom, bullet, coin);
            (enemy.pitchBone, enemy.rollBone, enemy.emmiter) = (pitch, roll, emitter);
        }
        return Engine.Prefab(tank);
    }
}
