/*
 * Helpers for awaiting UI and scene events. SelectButton attaches one listener per given button
 * and returns a task that the first click completes with that button. Before completing it,
 * ButtonSelected removes every listener SelectButton added. The wait lives in static fields, so
 * only one wait is held at a time and each call overwrites them. LoadScene starts an async scene
 * load, yields until the load is done and then looks up a component of type T in the loaded scene.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Utils
{
    static TaskCompletionSource<Button> tcs;
    static Button[] myButtons;
    static List<UnityAction> myActions;

    private static Dictionary<Button[], TaskCompletionSource<Button>> buttonWaiters = new Dictionary<Button[], TaskCompletionSource<Button>>();

    public static async Task<Button> SelectButton(params Button[] buttons)
    {
        myButtons = buttons;
        myActions = new List<UnityAction>();
        foreach (Button button in buttons)
        {
            UnityAction action = () => ButtonSelected(button);
            myActions.Add(action);
            button.onClick.AddListener(action);
        }
        tcs = new TaskCompletionSource<Button>();
        return await tcs.Task;
    }

    static void ButtonSelected(Button selectedButton)
    {
        Debug.Log("BUTTON SELECTED", selectedButton);
        for (int i = 0; i < myButtons.Length; i++)
        {
            // Listeners are removed by index, which relies on myActions being built in the same
            // order as myButtons.
            myButtons[i].onClick.RemoveListener(myActions[i]);
        }
        // Cleared first: SetResult can run the caller on at once, and it may start another wait.
        TaskCompletionSource<Button> source = tcs;
        tcs = null;
        myButtons = null;
        myActions = null;
        source.SetResult(selectedButton);
    }


    public static async Task<T> LoadScene<T>(string sceneName, LoadSceneMode loadSceneMode) where T : Component
    {
        AsyncOperation loadingScene = SceneManager.LoadSceneAsync(sceneName, loadSceneMode);
        //Wait for Sceneload to complete
        while (!loadingScene.isDone)
        {
            await Task.Yield();
        }
        return SharedMethods.FindEvenInactiveComponentInScene<T>(SceneManager.GetSceneByName(sceneName));
    }

}
