using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    static GameObject Load(int scene)
    {
        Engine.builder = Scenes.Build;
        Engine.Load(scene);
        return GameObject.Find("Player");
    }

    static void Run(int frames, float horizontal = 0, params KeyCode[] keys)
    {
        foreach (var key in keys) Input.Press(key);
        Input.SetAxis("Horizontal", horizontal);
        Engine.Step(frames);
        Input.SetAxis("Horizontal", 0);
    }

    [Fact]
    public void ButtonsLoadTheirScenes()
    {
        Load(0);
        GameObject.Find("StartButton").GetComponent<StartButtonController>().OnStartButtonClick();
        Run(1);
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        Load(1);
        GameObject.Find("RestartButton").GetComponent<RestartButtonController>().OnRestartButtonClick();
        Run(1);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
    }
}
