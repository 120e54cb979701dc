// Stand-in for the engine's scene files Intermission and Boss.
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static partial class Scenes
{
    static void Intermission()
    {
        Audio();
        GameObject canvas = Canvas("Canvas");
        CanvasGroup screen1 = Group("Screen1", canvas, 0f);
        Text("Text", screen1.gameObject, "Qualcosa si muove oltre il muro...");
        CanvasGroup screen2 = Group("Screen2", canvas, 0f);
        Text("Text", screen2.gameObject, "Il mostro ti aspetta!");
        GameObject blackScreen = Image("BlackScreen", canvas).gameObject;
        blackScreen.GetComponent<Image>().color = Color.black;
        Fading fading = blackScreen.AddComponent<Fading>();
        fading.duration = 0.3f;
        CanvasGroup skip = Group("Skip", canvas, 0f, false);
        GameObject loading = Loading(canvas);

        GameObject room = Obj("Room");
        GameObject target = Obj("Target", room);
        target.transform.localPosition = new Vector3(0f, 0f, -3f);
        GameObject player = Obj("Player", room);
        player.transform.localPosition = new Vector3(0f, 0f, 3f);
        Intermission intermission = canvas.AddComponent<Intermission>();
        intermission.Set("screen1", screen1).Set("screen2", screen2).Set("loading_screen", loading).Set("target_position", target.transform)
            .Set("player", Walker(player)).Set("door", Obj("Door", room).AddComponent<Animator>()).Set("black_screen", fading).Set("jumpPanel", skip);
        Button("Jump", skip.gameObject, intermission.Jump);
    }

    static void Boss()
    {
        Audio();
        GameObject canvas = Canvas("Canvas");
        MyText problem = Text("Problem", canvas, "", 60);
        var answers = new MyText[3];
        for (int i = 0; i < 3; i++)
        {
            answers[i] = Text("Answer" + sides[i + 1], canvas, "", 50);
        }
        TimerBar timer = Timer(canvas);

        GameObject arena = Obj("Arena");
        Animator camera = Obj("Camera", arena).AddComponent<Animator>();
        camera.gameObject.AddComponent<Camera>();
        // Unity's runtime Animator has no AddState or AddTransition; there, states and transitions
        // come from an AnimatorController asset.
        camera.AddState("Idle");
        camera.AddState("Zoom", 1f, "CameraStop");
        camera.AddState("CameraStop");
        camera.AddTransition("Zoom", "Zoom");

        Animator monster = Obj("Monster", arena).AddComponent<Animator>();
        monster.AddState("Idle");
        monster.AddState("Roar", 1f, "Idle", new RoarSound());
        monster.AddState("Dead", 1f, "Dying");
        monster.AddState("Dying", 1f, "DeadLight", new ExitStatus(), new DeathLightEnabler());
        monster.AddState("DeadLight");
        monster.AddTransition("Roar", "Roar");
        monster.AddTransition("Dead", "Dead");
        monster.AddTransition("DeadLight", "DeadLight");

        Animator explorer = Obj("Explorer", arena).AddComponent<Animator>();
        explorer.AddState("Idle");
        explorer.AddState("Attack", 1f, "Idle", new PlayerAttackSound());
        explorer.AddState("Death", 1f, "DeathPosition");
        explorer.AddState("DeathPosition");
        explorer.AddTransition("Attack", "Attack", "Idle");
        explorer.AddTransition("Death", "Death");

        // The right, down and left targets on one circle round the monster.
        Vector3[] spots = { new Vector3(2f, 0f, -2f), new Vector3(0f, 0f, -3f), new Vector3(-2f, 0f, -2f) };
        var targets = new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            targets[i] = Obj("Target" + sides[i + 1], arena).transform;
            targets[i].localPosition = spots[i];
        }
        BossCombat combat = arena.AddComponent<BossCombat>().Set("explorer", explorer).Set("monster", monster).Set("camera", camera).Set("targets", targets);

        InputManager input = Obj("InputManager").AddComponent<InputManager>();
        input.pauseButton = problem.transform;
        input.timer = timer;

        Obj("BossManager").AddComponent<BossManager>().Set("combat", combat)
            .Set("monsterHealth", Health("MonsterHealth", canvas)).Set("playerHealth", Health("PlayerHealth", canvas))
            .Set("timer", timer).Set("generator", Obj("Generator").AddComponent<RoomGenerator>())
            .Set("problemStatement", problem).Set("solutions", answers)
            .Set("endLevelReportPrefab", EndLevelReport()).Set("gameOverReportPrefab", GameOverReport());
    }

    static HealthBar Health(string name, GameObject parent)
    {
        GameObject container = Image(name, parent).Size(400f, 30f).gameObject;
        return container.AddComponent<HealthBar>().Set("container", container.transform).Set("bar", Image("Bar", container).transform)
            .Set("movement_time", 0.5f);
    }
}
