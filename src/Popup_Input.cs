/*
 * Text-input dialog whose answer is awaited. ShowPopup sets the title, message, default text and
 * submit label, shows the popup and waits for submit, cancel or close. A submit with blank text
 * highlights the input field and waits again. The returned string is therefore either non-blank
 * text, or empty when the dialog is cancelled or closed. The static Spawn loads a prefab from
 * Resources, runs one dialog and destroys the instance.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Popup_Input : MonoBehaviour
{

    public static GameObject popupPrefab;
    public static string resourcesPath = "PopupInput";

    public TextMeshProUGUI titleText;
    public TextMeshProUGUI messageText;
    public Image highlightImage;
    public TMP_InputField inputField;
    public Button closeButton;
    public Button submitButton;
    public Button cancelButton;

    protected List<Button> buttons = new List<Button>();

    private bool poppedUp;

    private TaskCompletionSource<Button> tcs;


    // SPAWN ASYNC
    public static async Task<string> Spawn(string title, string message, string submitButtonName = null)
    {
        GameObject popUpObject = Resources.Load<GameObject>(resourcesPath);
        Popup_Input popup = GameObject.Instantiate(popUpObject).GetComponentInChildren<Popup_Input>();
        string input = await popup.ShowPopup(title, message, submitButtonName);
        Destroy(popup.gameObject);
        return input;
    }

    private void Awake()
    {
        // Hidden on creation unless ShowPopup is already showing it. That is the case when the
        // instance was inactive and Awake first runs at its SetActive(true).
        if (!poppedUp)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnEnable()
    {
        // The three fixed buttons are put into the list on enable, and each then gets a listener
        // that reports itself. OnDisable removes all of these listeners again.
        SharedMethods.AddListValue(buttons, submitButton);
        SharedMethods.AddListValue(buttons, cancelButton);
        SharedMethods.AddListValue(buttons, closeButton);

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

    public async Task<string> ShowPopup(string title, string message, string buttonName = null, string defaultText = null)
    {
        if (tcs != null && !tcs.Task.IsCompleted)
        {
            //Task it not finished yet - cannot start another yet
            Debug.LogError("TASK NOT COMPLETE YET");
        }

        titleText.text = title;
        messageText.text = message;
        inputField.text = defaultText;
        if (string.IsNullOrEmpty(buttonName))
        {
            buttonName = "Submit";
        }
        submitButton.GetComponentInChildren<TextMeshProUGUI>().text = buttonName;
        return await ShowPopup();
    }

    public async Task<string> ShowPopup()
    {
        if (tcs != null && !tcs.Task.IsCompleted)
        {
            //Task it not finished yet - cannot start another yet
            Debug.LogError("TASK NOT COMPLETE YET");
        }

        poppedUp = true;
        gameObject.SetActive(true);
        // Created after SetActive(true), whose OnEnable attaches the listeners that complete this
        // source.
        tcs = new TaskCompletionSource<Button>();
        Button selectedButton = await tcs.Task;

        //Task result should be the submit button
        string input = string.Empty;

        // Loops only for the submit button. Example: a submit with "   " highlights the field and
        // waits, and a later cancel then ends the loop with input still empty. A submit with "abc"
        // returns "abc" as typed, without trimming.
        while (selectedButton == submitButton && string.IsNullOrEmpty(input))
        {
            if (string.IsNullOrWhiteSpace(inputField.text))
            {
                CustomTweeners.HighlightInputField(inputField);
                tcs = new TaskCompletionSource<Button>();
                selectedButton = await tcs.Task;
            }
            else
            {
                input = inputField.text;
            }
        }

        // Deactivating runs OnDisable, which removes the listeners added on enable.
        gameObject.SetActive(false);
        poppedUp = false;
        return input;
    }

    public void Highlight()
    {
        CustomTweeners.HighlightImage(highlightImage);
    }

    private void ButtonSelected(Button selectedButton)
    {
        // Cleared first: SetResult can run ShowPopup on at once, which sets a new source after a blank submit.
        TaskCompletionSource<Button> source = tcs;
        tcs = null;
        source.SetResult(selectedButton);
    }
}
