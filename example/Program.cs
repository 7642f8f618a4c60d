// The start: does the engine's part for the scripts in src/. It builds the scenes, turns each typed
// line into input held or pressed over a few frames, steps them and shows what happened.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

// Only these words press keys. "left" and "right" set the horizontal axis, "click" presses the
// scene's buttons, and a number sets how many frames to step.
var keys = new Dictionary<string, KeyCode> { ["jump"] = KeyCode.Space, ["dash"] = KeyCode.LeftShift, ["attack"] = KeyCode.Mouse0 };
// Set this before the first Load, which calls it to build each scene.
Engine.builder = Scenes.Build;
Engine.Load(0);
Console.WriteLine("Type words and a number of frames: left, right, jump, dash, attack, click; e.g. 'right jump 10'.");
Show(new AudioSource[0]);
string line;
while ((line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // One bad word rejects the whole line: "right jmp 5" prints "unknown word: jmp" and steps no
    // frames.
    var unknown = words.FirstOrDefault(w => !keys.ContainsKey(w) && w != "left" && w != "right" && w != "click" && !int.TryParse(w, out _));
    if (unknown != null)
    {
        Console.WriteLine($"unknown word: {unknown}");
        continue;
    }
    if (words.Contains("click"))
    {
        // As Unity's button calls its handler.
        foreach (var go in Engine.objects.ToList())
        {
            go.GetComponent<StartButtonController>()?.OnStartButtonClick();
            go.GetComponent<RestartButtonController>()?.OnRestartButtonClick();
        }
    }
    // A pressed key lasts only for the first frame of the step, because every frame ends by
    // clearing the pressed keys.
    foreach (var w in words.Where(keys.ContainsKey)) Input.Press(keys[w]);
    // "left" wins when both are typed, and the axis stays held for every frame of the step.
    Input.SetAxis("Horizontal", words.Contains("left") ? -1 : words.Contains("right") ? 1 : 0);
    var sounds = Engine.objects.Select(o => o.GetComponent<AudioSource>()).Where(a => a != null).ToArray();
    // Zeroing the counts makes Show report only the sounds played during this step.
    foreach (var a in sounds) a.plays = 0;
    // The first positive number is the frame count, otherwise 1: "jump" steps 1 frame and "jump 0
    // 10" steps 10.
    Engine.Step(words.Select(w => int.TryParse(w, out var n) ? n : 0).FirstOrDefault(n => n > 0, 1));
    Input.SetAxis("Horizontal", 0);
    Show(sounds);
}

static void Show(AudioSource[] sounds)
{
    int scene = SceneManager.GetActiveScene().buildIndex;
    Console.WriteLine($"scene {scene}" + (scene == 4 ? ": the game is won!" : ""));
    foreach (var go in Engine.objects.Where(o => o.GetComponent<Health>() != null))
    {
        var health = go.GetComponent<Health>();
        var text = $"  {go.name} {Point(go.transform.position)} health {health.health}/{health.maxHealth} {go.GetComponent<Animator>().state ?? "-"}";
        if (go.CompareTag("Player"))
        {
            // Counts hearts by child name, which matches the prefab names set in Scenes.Player.
            var hearts = GameObject.Find("Hearts").transform.Cast<Transform>().ToList();
            var played = sounds.Where(a => a.plays > 0 && a.transform.parent == go.transform).Select(a => a.gameObject.name);
            text += $" velocity {Point(go.GetComponent<Rigidbody2D>().velocity)} hearts {hearts.Count(h => h.gameObject.name == "Heart")} full"
                + $" {hearts.Count(h => h.gameObject.name == "BrokenHeart")} broken; sounds: {string.Join(" ", played)}";
        }
        Console.WriteLine(text);
    }
}

// Invariant culture keeps the decimal point a dot whatever the locale.
static string Point(Vector3 p) => FormattableString.Invariant($"({p.x:0.0}, {p.y:0.0})");
