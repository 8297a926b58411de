/*
 * Page in a nested UI flow: enabling opens it and disabling closes it. Each page can hold
 * subPages, and OpenSubPage opens the chosen subpage and closes the others. While a parent is open
 * it listens to its subpages' pageOpened and pageClosed. A subpage that opens itself becomes the
 * current one, and when the current one closes itself the parent advances to the next. Stepping
 * past either end leaves currentSubPage at -1 and closes the parent page.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class UIPager : MonoBehaviour
{
    /// <summary>
    /// This event casts itself as an UnityEvent<UIPager>
    /// Implament these responses using: pageOpened.AddListener(Function); and FUNCTION(UIPager page){ Respond to page };
    /// </summary>
    [Serializable]
    public class UIPagerEvent : UnityEvent<UIPager> { }


    //UI that will toggle when opened and closed, will also enable and disable the object if true or false
    [Header("Page")]
    [Tooltip("If true, this page will automatically enable this gameObject when opened and disable it when closed - Tip: Disable this for parent pages, enable for child pages")]
    public bool enableOnOpen = true;

    //Callbacks for this page being opened or closed 
    public UIPagerEvent pageOpened;
    public UIPagerEvent pageClosed;


    //Pages that make up oages - for instance first page has questions - last page has final answer
    [Header("Sub-Pages")]
    public List<UIPager> subPages;
    public int startingSubPage;
    /// <summary>
    /// Shared by OpenPage and Start, so the starting subpage is opened once, on the first opening,
    /// unless resetSubPageOnOpen repeats it on every opening.
    /// </summary>
    private bool awake;

    public int currentSubPage = -1;
    public bool resetSubPageOnOpen = true;
    public UnityEvent subPageChanged;


    [SerializeField] private bool open;
    public bool Open
    {
        get
        {
            return open;
        }
        set
        {
            if(value != open)
            {
                if (value)
                {
                    OpenPage();
                }
                else
                {
                    ClosePage();
                }
            }
        }
    }
    public virtual void OpenPage()
    {
        if (!open)
        {
            // Set before SetActive(true), so the OnEnable that call triggers finds the page open
            // and returns at once.
            open = true;
            pageOpened.Invoke(this);
            if (enableOnOpen && !gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }


            //Open first subPage
            if (!awake || resetSubPageOnOpen)
            {
                awake = true;
                if (subPages != null && subPages.Count > 0 && startingSubPage >= 0 && startingSubPage < subPages.Count)
                {
                    OpenSubPage(startingSubPage);
                }
            }
            if (subPages != null && subPages.Count > 0)
            {
                // Listeners are added each time the page opens and removed in ClosePage, so adds
                // and removes stay paired.
                RegisterSubPages(true);
            }
        }
    }

    public virtual void ClosePage()
    {
        if (open)
        {
            open = false;
            pageClosed.Invoke(this);

            //Close sub pages
            if (subPages != null && subPages.Count > 0)
            {
                // Removed before the subpages are closed below, so the subpages no longer report
                // their closing back to this page.
                RegisterSubPages(false);
            }

            // SetActive(false) runs OnDisable, whose ClosePage returns at once because open is
            // already false.
            if (enableOnOpen && gameObject.activeSelf)
            {
                gameObject.SetActive(false);
            }
            OpenSubPage(-1);
        }
    }

    public virtual void NextSubPage()
    {
        OpenSubPage(currentSubPage + 1);
    }

    public virtual void PreviousSubPage()
    {
        OpenSubPage(currentSubPage - 1);
    }

    public virtual void OpenSubPage(UIPager subPage)
    {
        // A page that is not in subPages is ignored.
        int subPageNumber = subPages.IndexOf(subPage);
        if (subPageNumber != -1)
        {
            OpenSubPage(subPageNumber);
        }
    }

    public virtual void OpenSubPage(int subPageNumber)
    {
        if (currentSubPage != subPageNumber)
        {
            // Assigned before the loop, so the OnSubPageOpened and OnSubPageClosed callbacks
            // raised by the subpages see the new index and do not switch pages again.
            currentSubPage = subPageNumber;
            for (int i = 0; i < subPages.Count; i++)
            {
                if (i == currentSubPage)
                {
                    subPages[i].OpenPage();
                }
                else
                {
                    subPages[i].ClosePage();
                }
            }


            if (currentSubPage >= 0 && currentSubPage < subPages.Count)
            {
                //Do anything that needs to happen when subPage opened
                subPageChanged?.Invoke();
            }
            else
            {
                //No more subPages available - close curent UIPage
                currentSubPage = -1;
                // Example: with three subpages and currentSubPage at 2, NextSubPage asks for 3.
                // That closes all three subpages, resets the index to -1 and closes this page.
                // ClosePage's own OpenSubPage(-1) then does nothing, because the index already
                // matches.
                ClosePage();
            }
        }
    }

    protected virtual void RegisterSubPages(bool register)
    {
        if (subPages != null)
        {
            foreach (var subPage in subPages)
            {
                if (subPage != null)
                {
                    if (register)
                    {
                        subPage.pageOpened.AddListener(OnSubPageOpened);
                        subPage.pageClosed.AddListener(OnSubPageClosed);
                    }
                    else
                    {
                        subPage.pageOpened.RemoveListener(OnSubPageOpened);
                        subPage.pageClosed.RemoveListener(OnSubPageClosed);
                    }
                }
            }
        }
    }

    protected virtual void OnSubPageOpened(UIPager subPage)
    {
        int thisPageNumber = subPages.IndexOf(subPage);
        if (thisPageNumber != currentSubPage)
        {
            OpenSubPage(thisPageNumber);
        }
    }

    protected virtual void OnSubPageClosed(UIPager subPage)
    {
        int thisPageNumber = subPages.IndexOf(subPage);
        if(thisPageNumber == currentSubPage)
        {
            // Advancing can run past the last subpage, which closes this page as in OpenSubPage.
            NextSubPage();
        }
    }

    protected virtual void Start()
    {
        // Covers a page whose serialized open flag was already true. In that case the OpenPage
        // from OnEnable returned without opening the starting subpage.
        if (!awake)
        {
            awake = true;
            if (subPages != null && subPages.Count > 0 && startingSubPage >= 0 && startingSubPage < subPages.Count)
            {
                OpenSubPage(startingSubPage);
            }
        }
    }

    protected virtual void OnEnable()
    {
        OpenPage();
    }

    protected virtual void OnDisable()
    {
        ClosePage();
    }
}
