using System;
using System.Globalization;
using System.Linq;
using Environment;
using Finish;
using Interaction;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.PlayerLoop;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: does the host's part that the Unity editor's scenes did. It makes the assets,
/// registers the scenes "Menu", "Final" and "WinScreen" built from the scripts, loads "Menu" and then
/// plays the commands it is given.
/// </summary>
public static class Game
{
    public static Assets assets;

    /// <summary>A new launch of the game: fresh assets, the scenes registered, "Menu" loaded.</summary>
    public static void Start(int seed)
    {
        FrameLoop.Restart();
        UnityEngine.Random.InitState(seed);
        assets = new Assets();
        NavMesh.floor = new Bounds(Vector3.zero, new Vector3(20, 0, 20));
        SceneManager.Register("Menu", BuildMenu);
        SceneManager.Register("Final", BuildFinal);
        SceneManager.Register("WinScreen", BuildWinScreen);
        SceneManager.LoadScene("Menu");
        FrameLoop.Step();
    }

    static GameObject Make(string name, float x, float z)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.position = new Vector3(x, 0, z);
        return gameObject;
    }

    static Animator AnimatorOn(GameObject gameObject, RuntimeAnimatorController controller)
    {
        var animator = gameObject.AddComponent<Animator>();
        animator.runtimeAnimatorController = controller;
        return animator;
    }

    /// <summary>Children of the object, each an AudioSource of one of the mixer groups.</summary>
    static void Sources(GameObject parent, int each, params AudioMixerGroup[] groups)
    {
        foreach (var group in groups)
        {
            for (int i = 0; i < each; i++)
            {
                var source = Assets.Child(assets.clips[group].name + i, parent, Vector3.zero, true).AddComponent<AudioSource>();
                source.clip = assets.clips[group];
                source.outputAudioMixerGroup = group;
            }
        }
    }

    static void BuildMenu()
    {
        var telephone = Make("Telephone", -2, 0);
        var tel = telephone.AddComponent<TelephoneListener>();
        tel.anim = AnimatorOn(telephone, assets.menuController);
        tel.lamp = Assets.Child("TelephoneLamp", telephone, Vector3.up, false);

        var bookObject = Make("Book", 2, 0);
        var book = bookObject.AddComponent<BookListener>();
        book.anim = AnimatorOn(bookObject, null);
        book.lamp = Assets.Child("BookLamp", bookObject, Vector3.up, false);
        book.bookContent = assets.pages;
        book.renderer = Assets.Child("Page", bookObject, Vector3.zero, true).AddComponent<SpriteRenderer>();
        book.renderer.enabled = false;

        var menu = Assets.Add<MenuManager>(Make("MenuManager", 0, 0), ("m_controllerManager", assets.controllerManager));
        menu.tel = tel;
        menu.book = book;
    }

    static void BuildFinal()
    {
        Make("Timeline", 0, 0).AddComponent<Timeline>().clockSpeed = 300;

        var sfx = Make("SFX", 0, 0).AddComponent<SFX>();
        sfx.group = assets.debugGroup;
        Sources(sfx.gameObject, 2, assets.hourGroup, assets.ringGroup, assets.speakGroup, assets.poisonGroup,
            assets.deathGroup, assets.objectiveGroup, assets.debugGroup);

        var bgm = Assets.Add<BGM>(Make("BGM", 0, 0), ("transitionSpeed", 0.5f),
            ("silenceSnapshot", assets.snapshots[0]), ("normalSnapshot", assets.snapshots[1]),
            ("danceSnapshot", assets.snapshots[2]), ("speechSnapshot", assets.snapshots[3]),
            ("crowdAmbienceGroup", assets.crowdGroup), ("danceMusicGroup", assets.danceGroup),
            ("backgroundMusicGroup", assets.musicGroup), ("speechGroup", assets.speechGroup));
        bgm.OnEndOfDance = new UnityEvent();
        bgm.OnEndOfSpeech = new UnityEvent();
        Sources(bgm.gameObject, 1, assets.crowdGroup, assets.danceGroup, assets.musicGroup, assets.speechGroup);

        var clockObject = Make("Clock", 0, 9);
        var clock = clockObject.AddComponent<Clock>();
        clock.hourSFXCategory = assets.hourGroup;
        clock.hours = Assets.Child("HourHand", clockObject, Vector3.zero, true).transform;
        clock.minutes = Assets.Child("MinuteHand", clockObject, Vector3.zero, true).transform;
        clock.seconds = Assets.Child("SecondHand", clockObject, Vector3.zero, true).transform;

        Assets.Add<JobManager>(Make("JobManager", 0, 0), ("m_prefabManager", assets.prefabManager));

        var objectives = Assets.Add<ObjectiveManager>(Make("ObjectiveManager", 0, 0),
            ("guestBookSprite", assets.guestbookSprite), ("phoneSprite", assets.phoneSprite));
        objectives.UIObjectiveLists = Enumerable.Range(0, 4).Select(i =>
        {
            var list = Assets.Child("ObjectiveList" + i, objectives.gameObject, new Vector3(-8 + 5 * i, 0, 0), true).AddComponent<UIObjectiveList>();
            list.UIObjectivePrefab = assets.objectiveRowPrefab;
            return list;
        }).ToArray();

        var entranceObject = Make("Entrance", 0, -8);
        var entrance = Assets.Add<Entrance>(entranceObject, ("m_controllerInputButton", "aButton"),
            ("m_rendererButton", entranceObject.AddComponent<SpriteRenderer>()),
            ("m_controllerManager", assets.controllerManager), ("m_prefabManager", assets.prefabManager));
        entranceObject.GetComponent<SpriteRenderer>().sprite = assets.buttonSprite;

        Assets.Add<EndGame>(Make("EndGame", 0, 0), ("m_prefabManager", assets.prefabManager),
            ("m_objectiveManager", objectives), ("m_finishData", assets.finishData),
            ("m_controllerManager", assets.controllerManager), ("m_entrance", entrance));

        var guestbook = Make("Guestbook", 3, -8);
        guestbook.AddComponent<Collider>();
        Assets.Add<Guestbook>(guestbook, ("m_objective", ObjectiveEnum.Guestbook))
            .animator = AnimatorOn(guestbook, assets.guestbookController);

        var paintings = new[]
        {
            (ObjectiveEnum.StealPaintingBottomLeft, -8f, -4f), (ObjectiveEnum.StealPaintingTopLeft, -8f, 4f),
            (ObjectiveEnum.StealPaintingFarRight, 8f, 4f), (ObjectiveEnum.StealPaintingMidRight, 8f, 0f)
        };
        foreach (var (objective, x, z) in paintings)
        {
            var painting = Make(objective.ToString(), x, z);
            painting.AddComponent<Collider>();
            painting.AddComponent<SpriteRenderer>().sprite = Assets.Blank(objective + "Art");
            painting.AddComponent<StealPainting>().m_objective = objective;
        }

        var telephoneObject = Make("Telephone", -3, -8);
        telephoneObject.AddComponent<Collider>();
        var telephone = Assets.Add<Telephone>(telephoneObject, ("m_objective", ObjectiveEnum.Phone));
        telephone.telephoneRingGroup = assets.ringGroup;
        telephone.telephoneSpeakGroup = assets.speakGroup;
        telephone.animator = AnimatorOn(telephoneObject, assets.phoneController);
        telephone.telephoneSounds = Assets.Child("TelephoneVoice", telephoneObject, Vector3.up, false);

        var piano = Make("Piano", 0, -4);
        piano.AddComponent<Collider>();
        piano.AddComponent<BasicObjective>().audioGroup = assets.objectiveGroup;

        var eventObject = Make("EventSpot", 0, 5);
        var eventSpot = Assets.Add<EventSpot>(eventObject, ("m_telephone", telephone));
        eventSpot.coll = eventObject.AddComponent<Collider>();
        eventSpot.coll.size = new Vector3(6, 1, 4);
        eventSpot.startPrepareM = 40;
        eventSpot.endPrepareM = 50;
        eventSpot.eventTimeH = 1;
        eventSpot.eventDurationM = 20;
        eventSpot.maxDelayAfterDone = 2;
        eventSpot.maxSpots = 6;

        var speaker = Make("Speaker", 0, 8).AddComponent<ListenToEventSpot>();
        speaker.es = eventSpot;
        speaker.animator = AnimatorOn(speaker.gameObject, assets.speakerController);
        speaker.bgm = bgm;

        Make("Bar", -5, 0).AddComponent<SpecialSpot>().chance = 3;
        Make("Buffet", 5, -4).AddComponent<SpecialSpot>();

        var camera = Make("Main Camera", 0, 0);
        camera.transform.position = new Vector3(0, 10, 0);
        camera.AddComponent<Camera>();
    }

    static void BuildWinScreen()
    {
        var manager = Assets.Add<EndScreenManager>(Make("EndScreenManager", 0, 0),
            ("m_controllerManager", assets.controllerManager), ("liveSFXGroup", assets.liveGroup),
            ("deathSFXGroup", assets.deathGroup));
        manager.data = assets.finishData;
        manager.pillarTops = new GameObject[4];
        manager.lights = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            var pillar = Make("Pillar" + i, -3 + 2 * i, 0);
            manager.pillarTops[i] = Assets.Child("PillarTop" + i, pillar, Vector3.up, true);
            manager.lights[i] = Assets.Child("Light" + i, pillar, new Vector3(0, 3, 0), false);
        }
        Sources(Make("SFX", 0, 0).AddComponent<SFX>().gameObject, 4, assets.liveGroup, assets.deathGroup);
    }

    /// <summary>Plays one command line; see the README for the commands.</summary>
    public static void Execute(string line)
    {
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return;
        }
        Console.WriteLine("> " + line.Trim());
        switch (words[0])
        {
            case "joystick":
                UnityEngine.Input.SetJoystick(int.Parse(words[1]), words.Length > 2 ? string.Join(" ", words.Skip(2)) : "");
                break;
            case "press":
                UnityEngine.Input.TapButton(words[1]);
                break;
            case "axis":
                UnityEngine.Input.SetAxis(words[1], float.Parse(words[2], CultureInfo.InvariantCulture));
                break;
            case "key":
                UnityEngine.Input.TapKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                break;
            case "mouse":
                string message = words[1] == "enter" ? "OnMouseEnter" : words[1] == "exit" ? "OnMouseExit" : "OnMouseDown";
                var target = GameObject.Find(string.Join(" ", words.Skip(2)));
                if (target == null)
                {
                    Console.WriteLine("No object " + string.Join(" ", words.Skip(2)));
                    break;
                }
                target.SendMessage(message);
                break;
            case "wait":
                FrameLoop.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "show":
                Show(words.Length > 1 ? string.Join(" ", words.Skip(1)) : "");
                break;
            default:
                Console.WriteLine("Unknown command " + words[0]);
                break;
        }
    }

    /// <summary>What the screen shows of each active object whose name contains the text.</summary>
    static void Show(string text)
    {
        if (Timeline.Instance)
        {
            float time = Timeline.Instance.clockTime;
            Console.WriteLine("Clock " + Timeline.GetClockHour(time).ToString("00") + ":" + Timeline.GetClockMinute(time).ToString("00"));
        }
        foreach (var transform in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name.Contains(text)))
        {
            string seen = "";
            var renderer = transform.gameObject.GetComponent<SpriteRenderer>();
            seen += renderer ? (renderer.enabled && renderer.sprite ? " sprite " + renderer.sprite.name : " no sprite") : "";
            var image = transform.gameObject.GetComponent<Image>();
            seen += image ? " colour " + image.color + (image.sprite ? " sprite " + image.sprite.name : "") : "";
            var label = transform.gameObject.GetComponent<Text>();
            seen += label ? " text \"" + label.text + "\"" : "";
            var animator = transform.gameObject.GetComponent<Animator>();
            seen += animator ? " animator " + animator : "";
            Console.WriteLine("  " + transform.name + " at " + transform.position + " rotation " + transform.rotation + seen);
        }
    }
}
