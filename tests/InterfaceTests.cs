/*
 * Checks the interface components: popups that answer through tasks, the loading page's status,
 * progress and open and close flow, and UIPager's navigation between sub-pages. It also covers
 * smaller parts such as pointer event forwarding, a scroll rect that ignores drags, the outline
 * highlighter, version text, a runtime timer, button selection and additive scene loading. Each
 * asynchronous call is started with Begin and then finished by invoking a button through Click.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;
using Xunit;
using Object = UnityEngine.Object;

public class InterfaceTests : WorkspaceTest
{
    // Clicks the button, waits for the answer and lets the spawned popup's destroy run.
    static T Click<T>(Task<T> task, Button button)
    {
        // The click comes before the wait because the task completes only when a button is chosen.
        button.onClick.Invoke();
        T result = EngineHost.Wait(task);
        Frames(1);
        return result;
    }

    /// <summary>
    /// The label is the text of the first TextMeshProUGUI under the button.
    /// </summary>
    static string Label(Button button) => button.GetComponentInChildren<TextMeshProUGUI>().text;

    [Fact]
    public void J36_PopupsGiveTheClickedAnswer()
    {
        // A two-button popup answers true for Accept, the first button, and false for Decline.
        Task<bool> ask = Begin(() => Popup.SpawnAsync("Quit", "Sure?"));
        Popup popup = Object.FindObjectOfType<Popup>();
        Assert.Equal("Sure?", popup.messageText.text);
        Assert.Equal(new[] { "Accept", "Decline" }, popup.buttons.Select(Label));
        Assert.True(Click(ask, popup.buttons[0]));
        Assert.Null(Object.FindObjectOfType<Popup>());
        ask = Begin(() => Popup.SpawnAsync("Quit", "Sure?"));
        Assert.False(Click(ask, Object.FindObjectOfType<Popup>().buttons[1]));

        // A popup with options answers with the index of the clicked button, so C gives 2. The
        // close button answers -1.
        Task<int> pick = Begin(() => Popup.SpawnAsync("Pick", "One", "A", "B", "C"));
        Assert.Equal(2, Click(pick, Object.FindObjectOfType<Popup>().buttons[2]));
        pick = Begin(() => Popup.SpawnAsync("Pick", "One", "A", "B", "C"));
        Assert.Equal(-1, Click(pick, Object.FindObjectOfType<Popup>().closeButton));
        Assert.Null(Object.FindObjectOfType<Popup>());

        Task<string> name = Begin(() => Popup_Input.Spawn("Name", "Scene name"));
        Popup_Input input = Object.FindObjectOfType<Popup_Input>();
        // Submitting an empty field does not complete the task. Instead it starts a tween on the
        // field's Image.
        input.submitButton.onClick.Invoke();
        Frames(2);
        Assert.False(name.IsCompleted);
        Assert.True(DOTween.IsTweening(input.inputField.GetComponent<Image>()));
        input.inputField.text = "Scene 1";
        Assert.Equal("Scene 1", Click(name, input.submitButton));
        Assert.Null(Object.FindObjectOfType<Popup_Input>());
        // Cancel and close both answer with an empty string, even when text has been typed.
        foreach (Func<Popup_Input, Button> button in new Func<Popup_Input, Button>[] { p => p.cancelButton, p => p.closeButton })
        {
            name = Begin(() => Popup_Input.Spawn("Name", "Scene name"));
            input = Object.FindObjectOfType<Popup_Input>();
            input.inputField.text = "typed";
            Assert.Equal("", Click(name, button(input)));
        }
        Assert.Empty(errors);
    }

    [Fact]
    public void J37_LoadingPageShowsStatusProgressAndOpensThroughTheAnimator()
    {
        LoadingPage page = Manager.loadingPage;
        Animator animator = page.GetComponent<Animator>();
        List<string> statuses = new List<string>();
        List<float> progress = new List<float>();
        List<string> events = new List<string>();
        page.StatusUpdated.AddListener(statuses.Add);
        page.ProgressUpdated.AddListener(progress.Add);
        page.onOpen.AddListener(() => events.Add("open"));
        page.onClose.AddListener(() => events.Add("close"));

        // Open without a status shows "Loading" and sets the animator's open bool.
        page.Open();
        Assert.Equal("Loading", page.Status);
        Assert.True(animator.GetBool("open"));
        page.Open("Opening X");
        // Opening twice with the same status records it once. Repeated equal progress values are
        // also reported once.
        page.Open("Opening X");
        Assert.Equal("Opening X", page.Status);
        Assert.Equal(new[] { "Loading", "Opening X" }, statuses);
        page.autoClose = true;
        page.Progress = 0.5f;
        page.Progress = 0.5f;
        // With autoClose set, reaching 1 closes the page. The progress reports then read 0.5, 1
        // and finally 0, the reset on close.
        page.Progress = 1f;
        Assert.False(animator.GetBool("open"));
        Assert.Equal(new[] { 0.5f, 1f, 0f }, progress);
        Assert.Equal(new[] { "open", "close" }, events);

        page.autoClose = false;
        page.fakeLoading = true;
        // Fake loading over 0.5 is about halfway after 15 frames and complete after 31.
        page.fakeLoadingDuration = 0.5f;
        page.Open();
        Frames(15);
        Assert.InRange(page.Progress, 0.45f, 0.55f);
        Frames(16);
        Assert.Equal(1f, page.Progress);
        page.Close();

        // With enableOnOpen, Open activates the page and Close leaves it active; only Closed
        // deactivates it.
        page.enableOnOpen = true;
        page.gameObject.SetActive(false);
        page.Open();
        Assert.True(page.gameObject.activeSelf);
        page.Close();
        Assert.True(page.gameObject.activeSelf);
        page.Closed();
        Assert.False(page.gameObject.activeSelf);
        Assert.Empty(errors);
    }

    static (UIPager, List<UIPager>) Pager(int startingSubPage = 0)
    {
        GameObject root = new GameObject("Pager");
        root.SetActive(false);
        UIPager pager = root.AddComponent<UIPager>();
        pager.startingSubPage = startingSubPage;
        for (int i = 0; i < 3; i++)
        {
            GameObject sub = new GameObject("Sub" + i);
            sub.transform.SetParent(root.transform);
            sub.SetActive(false);
            pager.subPages.Add(sub.AddComponent<UIPager>());
        }
        root.SetActive(true);
        Frames(1);
        return (pager, pager.subPages);
    }

    /// <summary>
    /// A sub-page counts as shown only when it is Open and its object is active.
    /// </summary>
    static int[] Shown(List<UIPager> subs) =>
        Enumerable.Range(0, subs.Count).Where(i => subs[i].Open && subs[i].gameObject.activeSelf).ToArray();

    [Fact]
    public void J38_PagerOpensOneSubPageAtATime()
    {
        (UIPager pager, List<UIPager> subs) = Pager(1);
        Assert.Equal(new[] { 1 }, Shown(subs));
        // Starting at 1, Next goes to 2. Stepping past the last sub-page closes the pager and
        // deactivates its object.
        pager.NextSubPage();
        Assert.Equal(new[] { 2 }, Shown(subs));
        pager.NextSubPage();
        Assert.Empty(Shown(subs));
        Assert.False(pager.Open);
        Assert.False(pager.gameObject.activeSelf);

        pager.startingSubPage = 0;
        pager.Open = true;
        Assert.Equal(new[] { 0 }, Shown(subs));
        // Previous from the first sub-page closes the pager too.
        pager.PreviousSubPage();
        Assert.Empty(Shown(subs));
        Assert.False(pager.Open);

        pager.Open = true;
        // Closing the open sub-page 0 from the sub-page itself moves the pager on to 1.
        subs[0].ClosePage();
        Assert.Equal(new[] { 1 }, Shown(subs));
        Assert.Equal(1, pager.currentSubPage);
        Assert.Empty(errors);
    }

    [Fact]
    public void J39_SmallInterfacePartsDoTheirWork()
    {
        GameObject ui = new GameObject("UI");
        OnPointerEvents pointer = ui.AddComponent<OnPointerEvents>();
        List<string> seen = new List<string>();
        pointer.PointerEnter.AddListener(() => seen.Add("enter"));
        pointer.PointerExit.AddListener(() => seen.Add("exit"));
        pointer.PointerDown.AddListener(() => seen.Add("down"));
        pointer.PointerUp.AddListener(() => seen.Add("up"));
        pointer.PointerClick.AddListener(() => seen.Add("click"));
        // The same event data, with delta (30, 40), feeds both the pointer handlers and the drag
        // calls below.
        PointerEventData data = new PointerEventData(null) { delta = new Vector2(30, 40) };
        pointer.OnPointerEnter(data);
        pointer.OnPointerDown(data);
        pointer.OnPointerUp(data);
        pointer.OnPointerClick(data);
        pointer.OnPointerExit(data);
        Assert.Equal(new[] { "enter", "down", "up", "click", "exit" }, seen);

        ScrollRect scroll = ui.AddComponent<ScrollRect_NoDrag>();
        scroll.content = new GameObject("Content").transform;
        scroll.OnBeginDrag(data);
        scroll.OnDrag(data);
        scroll.OnEndDrag(data);
        // The content has not moved after the whole drag sequence.
        Assert.Equal(Vector3.zero, scroll.content.localPosition);

        OutlineImageHighlighter highlighter = ui.AddComponent<OutlineImageHighlighter>();
        ProceduralImage outline = highlighter.outlineImage = ui.AddComponent<ProceduralImage>();
        outline.BorderWidth = 3;
        outline.color = Color.white;
        highlighter.highlightColor = Color.red;
        // With loops 2, after 15 frames the border has grown from 3 to about 5 and the colour has
        // reached red, with green 0. Another Highlight followed by 16 frames ends back at width 3
        // and white.
        highlighter.loops = 2;
        highlighter.Highlight();
        Frames(15);
        Assert.InRange(outline.BorderWidth, 4.9f, 5f);
        Assert.Equal(0f, outline.color.g, 1);
        highlighter.Highlight();
        Frames(16);
        Assert.Equal(3f, outline.BorderWidth);
        Assert.Equal(Color.white, outline.color);
        highlighter.loops = 1;
        highlighter.Highlight();
        Frames(31);
        Assert.Equal(3f, outline.BorderWidth);

        GameObject texts = new GameObject("Texts");
        texts.SetActive(false);
        VersionText version = texts.AddComponent<VersionText>();
        version.versionText = texts.AddComponent<TextMeshProUGUI>();
        RuntimeTimer timer = texts.AddComponent<RuntimeTimer>();
        timer.text = version.versionText;
        texts.SetActive(true);
        Assert.Equal("v" + Application.version, version.versionText.text);
        // Two frames of 32.5 seconds each make 65 seconds, shown as "01:05". While disabled the
        // timer does not advance; once re-enabled it counts from zero, so 2 seconds show "00:02".
        Frames(2, 32.5f);
        Assert.Equal("01:05", timer.text.text);
        timer.enabled = false;
        Frames(1, 5f);
        Assert.Equal("01:05", timer.text.text);
        timer.enabled = true;
        Frames(1, 2f);
        Assert.Equal("00:02", timer.text.text);

        Button[] buttons = { ui.AddComponent<Button>(), new GameObject("B").AddComponent<Button>() };
        Task<Button> select = Begin(() => Utils.SelectButton(buttons));
        Assert.Same(buttons[1], Click(select, buttons[1]));
        // This click comes when no wait is pending.
        buttons[0].onClick.Invoke();
        // A wait started as soon as the first ends gets the next click.
        async Task<Button> Twice()
        {
            await Utils.SelectButton(buttons);
            return await Utils.SelectButton(buttons);
        }
        // The first wait in Twice takes the click on buttons[0], and the wait started right after
        // it returns buttons[1].
        select = Begin(Twice);
        buttons[0].onClick.Invoke();
        Assert.Same(buttons[1], Click(select, buttons[1]));

        Camera found = null;
        SceneManager.RegisterSceneBuilder("Extra", () =>
        {
            GameObject holder = new GameObject("Holder");
            GameObject hidden = new GameObject("Hidden");
            hidden.transform.SetParent(holder.transform);
            hidden.SetActive(false);
            found = hidden.AddComponent<Camera>();
        });
        // The camera sits on an inactive child in the "Extra" scene, yet LoadScene returns that
        // same instance and reports the new scene's name.
        Camera loaded = Run(() => Utils.LoadScene<Camera>("Extra", LoadSceneMode.Additive));
        Assert.NotNull(loaded);
        Assert.Same(found, loaded);
        Assert.Equal("Extra", loaded.gameObject.scene.name);
        Assert.Empty(errors);
    }

    [Fact]
    public void InputPopupLabelsItsSubmitButton()
    {
        // The third argument labels the submit button. Without it the label is "Submit".
        Task<string> name = Begin(() => Popup_Input.Spawn("Name", "Scene name", "Save"));
        Popup_Input input = Object.FindObjectOfType<Popup_Input>();
        Assert.Equal("Save", Label(input.submitButton));
        Assert.Equal("", Click(name, input.cancelButton));
        name = Begin(() => Popup_Input.Spawn("Name", "Scene name"));
        input = Object.FindObjectOfType<Popup_Input>();
        Assert.Equal("Submit", Label(input.submitButton));
        Assert.Equal("", Click(name, input.cancelButton));
        Assert.Empty(errors);
    }

    [Fact]
    public void LoadingPageCloseStopsFakeLoadingOnceAndReopensFromZero()
    {
        LoadingPage page = Manager.loadingPage;
        int closes = 0;
        page.onClose.AddListener(() => closes++);
        page.fakeLoading = true;
        page.Open();
        Frames(20);
        // Closing twice fires onClose once. Fake loading then stays at 0 for the next 60 frames.
        page.Close();
        page.Close();
        Frames(60);
        Assert.Equal(0f, page.Progress);
        Assert.Equal(1, closes);
        // Reopening starts the fake progress from zero, so after 6 frames it is only about 0.1.
        page.Open();
        Frames(6);
        Assert.InRange(page.Progress, 0.05f, 0.15f);
    }

    [Fact]
    public void PagerFollowsSubPagesOpenedOnTheirOwnAndClosesThemAll()
    {
        (UIPager pager, List<UIPager> subs) = Pager();
        // A sub-page opened on its own updates the pager's currentSubPage, and OpenSubPage then
        // switches to another.
        subs[2].OpenPage();
        Assert.Equal(new[] { 2 }, Shown(subs));
        Assert.Equal(2, pager.currentSubPage);
        pager.OpenSubPage(subs[1]);
        Assert.Equal(new[] { 1 }, Shown(subs));
        // Closing the pager closes every sub-page and sets currentSubPage to -1.
        pager.Open = false;
        Assert.Empty(Shown(subs));
        Assert.Equal(-1, pager.currentSubPage);
        // With resetSubPageOnOpen off, reopening shows no sub-page. With it on, startingSubPage 0
        // is opened again.
        pager.resetSubPageOnOpen = false;
        pager.Open = true;
        Assert.Empty(Shown(subs));
        pager.resetSubPageOnOpen = true;
        pager.Open = false;
        pager.Open = true;
        Assert.Equal(new[] { 0 }, Shown(subs));
    }
}
