// The start: does the engine's part for the start path. Loads InitScene, steps frames until the title
// screen is up, asks for the quit dialogue and cancels it, presses Go and steps on, printing what happens.
using StandIn;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        StartScenes.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene("InitScene");
        for (int frame = 0; frame < 300 && Object.FindObjectOfType<TitleSceneController>() == null; frame++)
        {
            Engine.Step();
        }
        Engine.Advance(4f);
        System.Console.WriteLine("[host] back button pressed; the player cancels the dialogue");
        Input.PressKey(KeyCode.Escape);
        Engine.Step();
        GameObject.Find("NativeMessageReceiver").SendMessage("ConfirmationDialogueDismissed", "negative");
        Engine.Step();
        System.Console.WriteLine("[host] Go pressed");
        Object.FindObjectOfType<TitleSceneController>().OnGoPressed();
        Engine.Advance(5f);
        System.Console.WriteLine("[host] active scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }
}
