/*
 * Modal message box whose answer is awaited. ShowPopupAsync fills in the title and message, clones
 * demoButton once per button name, shows the popup and waits on a TaskCompletionSource that a
 * button click or ClosePopup completes. The result is the clicked button's index in buttons, or -1
 * when the popup is closed without a button. The added buttons are then destroyed and the popup
 * hidden. The static SpawnAsync overloads load a prefab from Resources, run one such dialog and
 * destroy the instance afterwards.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Popup : MonoBehaviour
{

    public static GameObject popupPrefab;
    public static string resourcesPath = "Popup";

    public TextMeshProUGUI titleText;
    public TextMeshProUGUI messageText;
    public Image highlightImage;
    public Button closeButton;

    public Button demoButton;

    public List<Button> buttons = new List<Button>();

    private bool poppedUp;

    private Task<Button> task;
    private TaskCompletionSource<Button> tcs;

    // SPAWN ASYNC
    public static async Task<bool> SpawnAsync(string title, string message)
    {
        // True only when the button at index 0 of buttons was clicked, which is the Accept button
        // when the list starts empty.
        int select = await SpawnAsync(title, message, "Accept", "Decline");
        return select == 0;
    }


    public static async Task<int> SpawnAsync(string title, string message, params string[] buttons)
    {
        GameObject popUpObject = Resources.Load<GameObject>(resourcesPath);
        Popup popup = GameObject.Instantiate(popUpObject).GetComponentInChildren<Popup>();
        int selected = await popup.ShowPopupAsync(title, message, buttons);
        Destroy(popup.gameObject);
        return selected;
    }

    private void Awake()
    {
        demoButton.gameObject.SetActive(false);
        // Hides the popup on creation unless it is already being shown. It is already being shown
        // when the instance was inactive and Awake first runs at the SetActive(true) in
        // ShowPopupAsync.
        if (!poppedUp)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnEnable()
    {
        // Listeners are attached on enable, so buttons must be in the list before the popup is
        // activated. ShowPopupAsync creates them before it activates the popup.
        foreach (var button in buttons)
        {
            button.onClick.AddListener(() => ButtonSelected(button));
        }
    }

    private void OnDisable()
    {
        foreach (var button in buttons)
        {
            button.onClick.RemoveAllListeners();
        }
    }

    public async void ShowPopup(string title, string message)
    {
        await ShowPopupAsync(title, message, "Close");
    }


    public async Task<int> ShowPopupAsync(string title, string message, params string[] buttonNames)
    {
        // These checks only log, and the call carries on and replaces any pending source.
        if (task != null && !task.IsCompleted)
        {
            //Task it not finished yet - cannot start another yet
            Debug.LogError("TASK NOT COMPLETE YET");
        }
        if (tcs != null && !tcs.Task.IsCompleted)
        {
            //Task it not finished yet - cannot start another yet
            Debug.LogError("TASK NOT COMPLETE YET");
        }

        titleText.text = title;
        messageText.text = message;
        foreach (var buttonName in buttonNames)
        {
            CreateButton(buttonName);
        }

        int selected = await ShowPopupAsync();
        ClearAddedButtons();
        return selected;
    }

    public async Task<int> ShowPopupAsync()
    {
        if (tcs != null && !tcs.Task.IsCompleted)
        {
            //Task it not finished yet - cannot start another yet
            Debug.LogError("TASK NOT COMPLETE YET");
        }

        poppedUp = true;
        gameObject.SetActive(true);
        tcs = new TaskCompletionSource<Button>();
        Button selectedButton = await tcs.Task;
        // A null button, as sent by ClosePopup, leaves the index at -1.
        int buttonIndex = -1;
        if (selectedButton != null)
        {
            buttonIndex = buttons.IndexOf(selectedButton);
        }
        // Deactivating runs OnDisable, which strips every listener before ClearAddedButtons
        // destroys the buttons.
        gameObject.SetActive(false);
        poppedUp = false;
        return buttonIndex;
    }

    public virtual void ClosePopup()
    {
        if (tcs != null)
        {
            ButtonSelected(null);
        }
    }

    public void Highlight()
    {
        CustomTweeners.HighlightImage(highlightImage);
    }

    protected virtual Button CreateButton(string buttonText)
    {
        Button newButton = Instantiate(demoButton.gameObject, demoButton.transform.parent).GetComponent<Button>();
        newButton.gameObject.SetActive(true);
        newButton.GetComponentInChildren<TextMeshProUGUI>().text = buttonText;
        buttons.Add(newButton);
        return newButton;
    }

    protected virtual void ClearAddedButtons()
    {
        // Destroys every button held in the list, not just those created by CreateButton.
        foreach (Button button in buttons)
        {
            Destroy(button.gameObject);
        }
        buttons.Clear();
    }


    protected virtual void ButtonSelected(Button selectedButton)
    {
        // Cleared first, so a later ClosePopup does nothing for this answer, and a wait that
        // SetResult starts at once keeps its own source.
        TaskCompletionSource<Button> source = tcs;
        tcs = null;
        source.SetResult(selectedButton);
    }
}
