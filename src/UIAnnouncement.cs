/*
 * Shows a queue of announcement texts in a panel, one at a time, with a sideways slide whenever
 * the shown text changes. Callers fill the queue with enqueueAnnouncement and then call
 * showAnnouncementsFromThisTurn; on the first frame, Update slides in the first entry instead.
 * Each slide (scrollInFromLeft or scrollInFromRight) uses two copies of the main label, moved a
 * little each frame by Update. When the slide ends, Update hands off to showAnnouncement, which
 * shows the real label, sets the buttons and may mark or scroll the map. A countdown timer moves
 * to the next entry, or hides the panel after the last one, unless the user has asked to focus.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One queued entry: the text to show, the name of a map child to point at (empty for none) and the
/// alert kind, which decides whether a map marker is placed.
/// </summary>
public class Announcement
{
    public string text;
    public string targetName;
    public Alert.Kind alertKind;

    public Announcement(string text, string targetName, Alert.Kind alertKind)
    {
        this.text = text;
        this.targetName = targetName;
        this.alertKind = alertKind;
    }
}

/// <summary>
/// Panel that plays the announcement queue with prev/next/close buttons and sliding text
/// transitions.
/// </summary>
public class UIAnnouncement : MonoBehaviour
{

    public List<Announcement> announcements = new List<Announcement>();
    public UIButton prevButton;
    public UIButton nextButton;
    public UIButton closeButton;
    public UIButton panelButton;
    public UILabel tapToFocusLabel;

    /// <summary>
    /// Main label that shows the settled text; during a slide it is hidden and the two scroll
    /// labels stand in for it.
    /// </summary>
    UILabel textLabel;
    /// <summary>
    /// Copies of textLabel made in Start: one holds the outgoing or incoming text on the left, the
    /// other on the right.
    /// </summary>
    UILabel leftScrollLabel;
    UILabel rightScrollLabel;
/// <summary>
/// The map's transform, used to look up announcement targets by child name.
/// </summary>
Transform mapTransf;

    /// <summary>
    /// Counts down from timeout seconds after a non-focused announcement settles; Update reads
    /// justFinished to auto-advance.
    /// </summary>
    private Timer timer = new Timer();
    private float timeout = 4.0f;

    /// <summary>
    /// Index of the settled announcement; incomingAnnouncementIndex is the one being slid in and
    /// becomes current when the slide ends.
    /// </summary>
    int currentAnnouncementIndex;
    int incomingAnnouncementIndex;

    private enum ScrollDirection
    {
        SCROLLING_LEFT,
        SCROLLING_RIGHT,
        NONE
    }
    ScrollDirection scrollDirection = ScrollDirection.NONE;
    /// <summary>
    /// Units per frame that the scroll labels move, set in Start to one tenth of the label width.
    /// </summary>
    float scrollSpeed;

    bool startedShowing;
    /// <summary>
    /// False until Update's first frame starts the first slide; showAnnouncementsFromThisTurn
    /// leaves the first slide to Update while this is false.
    /// </summary>
    bool initialized;
    /// <summary>
    /// When true the timer is stopped and Update does not auto-advance; set by each slide from its
    /// focus argument.
    /// </summary>
    bool shouldFocus;


    /// <summary>
    /// Finds child widgets by fixed path names, so the hierarchy must contain Anchor/MapPanel/map
    /// next to this panel and ScrollView/AnnouncementLabel, PrevButton, NextButton, CloseButton and
    /// BkgButton under it.
    /// </summary>
    void Start()
    {
        mapTransf = transform.parent.Find("Anchor").Find("MapPanel").Find("map");
        textLabel = transform.Find("ScrollView").Find("AnnouncementLabel").gameObject.GetComponent<UILabel>();
        prevButton = transform.Find("PrevButton").gameObject.GetComponent<UIButton>();
        nextButton = transform.Find("NextButton").gameObject.GetComponent<UIButton>();
		closeButton = transform.Find("CloseButton").gameObject.GetComponent<UIButton>();
        panelButton = transform.Find("BkgButton").gameObject.GetComponent<UIButton>();
        nextButton.gameObject.SetActive(false);
        prevButton.gameObject.SetActive(false);
        textLabel.text = string.Empty;


        // Example: a label 400 units wide gives a speed of 40, so a slide of one label width takes
        // about ten frames.
        scrollSpeed = textLabel.width / 10.0f;

        // Clones the main label for the sliding effect. Clearing all four anchor targets lets the
        // copy be moved by localPosition without NGUI anchoring pulling it back to the original
        // layout.
        leftScrollLabel = (Instantiate(textLabel.gameObject) as GameObject).GetComponent<UILabel>();
        leftScrollLabel.GetComponent<UILabel>().transform.parent = textLabel.transform.parent;
        leftScrollLabel.GetComponent<UILabel>().transform.localScale = textLabel.transform.localScale;
        leftScrollLabel.GetComponent<UILabel>().transform.localPosition = textLabel.transform.localPosition;
        leftScrollLabel.GetComponent<UILabel>().leftAnchor.target = null;
        leftScrollLabel.GetComponent<UILabel>().rightAnchor.target = null;
        leftScrollLabel.GetComponent<UILabel>().topAnchor.target = null;
        leftScrollLabel.GetComponent<UILabel>().bottomAnchor.target = null;
        // The right copy gets the higher depth (3), so NGUI draws it over the left copy (2) where
        // they overlap.
        leftScrollLabel.GetComponent<UILabel>().depth = 2;
        leftScrollLabel.gameObject.SetActive(false);

        rightScrollLabel = (Instantiate(textLabel.gameObject) as GameObject).GetComponent<UILabel>();
        rightScrollLabel.GetComponent<UILabel>().transform.parent = textLabel.transform.parent;
        rightScrollLabel.GetComponent<UILabel>().transform.localScale = textLabel.transform.localScale;
        rightScrollLabel.GetComponent<UILabel>().transform.localPosition = textLabel.transform.localPosition;
        rightScrollLabel.GetComponent<UILabel>().leftAnchor.target = null;
        rightScrollLabel.GetComponent<UILabel>().rightAnchor.target = null;
        rightScrollLabel.GetComponent<UILabel>().topAnchor.target = null;
        rightScrollLabel.GetComponent<UILabel>().bottomAnchor.target = null;
        rightScrollLabel.gameObject.SetActive(false);
        rightScrollLabel.GetComponent<UILabel>().depth =3;

        textLabel.gameObject.SetActive(false);

        // The timer counts down and updates itself; forgetAfterFinish is false so the same timer
        // can be restarted with SetTime for each announcement.
        timer.countDown = true;
        timer.autoUpdate = true;
        timer.forgetAfterFinish = false;
    }

    /// <summary>
    /// Runs the first slide, steps any slide in progress, and when the countdown ends advances to
    /// the next announcement or hides the panel.
    /// </summary>
    void Update()
    {
        // Start has already run by the first Update, so the scroll labels exist here. The left
        // label is cleared so the first slide starts from blank text.
        if (!initialized)
        {
            initialized = true;
            incomingAnnouncementIndex = 0;
            leftScrollLabel.text = string.Empty;
            scrollInFromRight(announcements[incomingAnnouncementIndex].text, false);
        }

        bool keepScrolling = false;
        if (scrollDirection != ScrollDirection.NONE)
        {
            if (scrollDirection == ScrollDirection.SCROLLING_LEFT)
            {
                keepScrolling = scrollLeft();
            }
            else
            {
                keepScrolling = scrollRight();
            }

            // The slide ended this frame: hide both copies, turn the buttons back on (scrollIn*
            // turned them off), make the incoming entry current and show it on the real label.
            if (!keepScrolling)
            {
                leftScrollLabel.gameObject.SetActive(false);
                rightScrollLabel.gameObject.SetActive(false);
                prevButton.isEnabled = true;
                nextButton.isEnabled = true;

                currentAnnouncementIndex = incomingAnnouncementIndex;
                showAnnouncement(currentAnnouncementIndex, shouldFocus);

                scrollDirection = ScrollDirection.NONE;
            }
        }



        // Only auto-advances when the user has not asked to focus. Example with 3 entries: after
        // index 1 times out, index 2 slides in; after index 2 times out, the panel is hidden.
        if (!shouldFocus && timer.justFinished)
        {
            if (currentAnnouncementIndex < announcements.Count - 1)
            {
                nextAnnouncement(false);
            }
            else
            {
                gameObject.SetActive(false);
            }

        }



    }

    /// <summary>
    /// Moves both labels left by scrollSpeed. Returns false once the right label's next step would
    /// reach or pass the main label's x; the right label is then snapped exactly onto it. Example
    /// with width 400 and speed 40: the right label goes 400, 360, …, 40, and the call at 40 snaps
    /// it to 0 and ends the slide.
    /// </summary>
    public bool scrollLeft()
    {
        move(leftScrollLabel, -scrollSpeed);
        if (rightScrollLabel.transform.localPosition.x - scrollSpeed <= textLabel.transform.localPosition.x)
        {
            rightScrollLabel.transform.localPosition = textLabel.transform.localPosition;
            return false;
        }
        move(rightScrollLabel, -scrollSpeed);
        return true;
    }


    /// <summary>
    /// Mirror of scrollLeft: moves both labels right and ends when the left label would reach the
    /// main label's x, snapping it there.
    /// </summary>
    public bool scrollRight()
    {
        move(rightScrollLabel, scrollSpeed);
        if (leftScrollLabel.transform.localPosition.x + scrollSpeed >= textLabel.transform.localPosition.x)
        {
            leftScrollLabel.transform.localPosition = textLabel.transform.localPosition;
            return false;
        }
        move(leftScrollLabel, scrollSpeed);
        return true;
    }

    /// <summary>
    /// Shifts only the local x of the label and keeps y and z.
    /// </summary>
    public void move(UILabel label, float amount)
    {
        Vector3 temp = label.transform.localPosition;
        temp.x += amount;
        label.transform.localPosition = temp;
    }

    /// <summary>
    /// Adds an entry to the end of the queue; nothing is shown until showAnnouncementsFromThisTurn
    /// or the first Update.
    /// </summary>
    public void enqueueAnnouncement(string announcementText, string targetName, Alert.Kind alertKind)
    {
        Announcement announcement = new Announcement(announcementText, targetName, alertKind);
        this.announcements.Add(announcement);
    }


    /// <summary>
    /// Returns at once on an empty queue. Otherwise it activates the panel and slides in the first
    /// entry. If the panel has not yet run its first Update, it returns after activating and lets
    /// Update's first-frame path do the slide.
    /// </summary>
    public void showAnnouncementsFromThisTurn()
    {
        if (announcements.Count == 0)
        {
            return;
        }
        gameObject.SetActive(true);
        if (!initialized)
        {
            return;
        }

        incomingAnnouncementIndex = 0;

        leftScrollLabel.text = string.Empty;


        scrollInFromRight(announcements[incomingAnnouncementIndex].text, shouldFocus);
    }


    /// <summary>
    /// Puts entry index on the main label and sets up buttons, marker and timer. Out-of-range
    /// indices are ignored.
    /// </summary>
    public void showAnnouncement(int index, bool focus)
    {
        if (index > announcements.Count - 1 || index < 0)
        {
            return;
        }

        Announcement announcement = announcements[index];
        string text = announcement.text;
        string targetName = announcement.targetName;
        Alert.Kind alertKind = announcement.alertKind;
        textLabel.text = text;
        textLabel.gameObject.SetActive(true);

        gameObject.SetActive(true);


        // Next is shown only when a later entry exists, and Prev only when an earlier one does.
        // Example with 3 entries at index 1: both are shown; at index 2: only Prev.
        nextButton.gameObject.SetActive(index < announcements.Count - 1);
        prevButton.gameObject.SetActive(index > 0);
        tapToFocusLabel.gameObject.SetActive(targetName != string.Empty);

        UIScrollMap uiScroll = HQ.center.uiManager.mapScrollPanel.GetComponent<UIScrollMap>();
        Transform targetIslandTransform = null;

        // A map marker is placed only for MAP alerts whose target name matches a child of the map
        // transform.
        if (alertKind == Alert.Kind.MAP && targetName != string.Empty && mapTransf != null)
        {
            targetIslandTransform = mapTransf.Find(targetName);
            if (targetIslandTransform != null)
            {
                uiScroll.setMarker(targetIslandTransform.gameObject);
            }
        }



        // Unfocused: restart the countdown so Update advances after timeout seconds. Focused: stop
        // the timer and scroll the map to the target, if one was found.
        if (!focus)
        {
            timer.SetTime(timeout);
        }
        else
        {
            timer.Stop();

            if (targetIslandTransform != null)
            {
                uiScroll.scrollMap(targetIslandTransform.gameObject, false, true);
            }
        }

    }

    /// <summary>
    /// Empties the queue and resets both indices and the focus flag. The initialized flag is left
    /// as it is, so later calls go through showAnnouncementsFromThisTurn.
    /// </summary>
    public void clearAnnouncements()
    {
        announcements.Clear();
        currentAnnouncementIndex = 0;
        incomingAnnouncementIndex = 0;
        shouldFocus = false;
    }




    public void onClose()
    {
        gameObject.SetActive(false);
    }

    public void onPrev()
    {
        prevAnnouncement(true);
    }
    public void onNext()
    {
        nextAnnouncement(true);
    }

    /// <summary>
    /// Tapping the panel re-shows the current entry with focus, which stops auto-advance and
    /// scrolls the map to its target.
    /// </summary>
    public void onPanelTap()
    {
        showAnnouncement(currentAnnouncementIndex, true);
    }


    /// <summary>
    /// Slides in the entry after the current one from the right. Callers only reach this when a
    /// next entry exists: Update checks the index, and the Next button is hidden on the last entry.
    /// </summary>
    public void nextAnnouncement(bool focus)
    {
        incomingAnnouncementIndex = currentAnnouncementIndex + 1;

        scrollInFromRight(announcements[incomingAnnouncementIndex].text, focus);
    }

    public void prevAnnouncement(bool focus)
    {
        incomingAnnouncementIndex = currentAnnouncementIndex - 1;

        scrollInFromLeft(announcements[incomingAnnouncementIndex].text, focus);
    }


    /// <summary>
    /// Starts a rightward slide: the new text begins one label width left of the main label and the
    /// current text starts on it. Update then moves both until the new text is centred.
    /// </summary>
    public void scrollInFromLeft(string newText, bool focus)
    {
        gameObject.SetActive(true);
        leftScrollLabel.text = newText;
        leftScrollLabel.gameObject.SetActive(true);
        Vector3 position = textLabel.transform.localPosition;
        position.x -= textLabel.width;
        leftScrollLabel.transform.localPosition = position;

        rightScrollLabel.text = textLabel.text;
        rightScrollLabel.gameObject.SetActive(true);
        rightScrollLabel.transform.localPosition = textLabel.transform.localPosition;

        scrollDirection = ScrollDirection.SCROLLING_RIGHT;
        shouldFocus = focus;

        textLabel.gameObject.SetActive(false);
        prevButton.isEnabled = false;
        nextButton.isEnabled = false;
    }

    /// <summary>
    /// Starts a leftward slide: the current text starts on the main label and the new text one
    /// label width to its right. Prev and Next are disabled until Update ends the slide.
    /// </summary>
    public void scrollInFromRight(string newText, bool focus)
    {
        gameObject.SetActive(true);
        leftScrollLabel.text = textLabel.text;
        leftScrollLabel.gameObject.SetActive(true);
        leftScrollLabel.transform.localPosition = textLabel.transform.localPosition;

        rightScrollLabel.text = newText;
        rightScrollLabel.gameObject.SetActive(true);
       
        Vector3 position = textLabel.transform.localPosition;
        position.x += textLabel.width;
        rightScrollLabel.transform.localPosition = position;

        scrollDirection = ScrollDirection.SCROLLING_LEFT;
        shouldFocus = focus;

        textLabel.gameObject.SetActive(false);
        prevButton.isEnabled = false;
        nextButton.isEnabled = false;
    }





}
