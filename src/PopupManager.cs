/*
 * Runs the game's single modal popup layer. It builds each dialog from prefabs and localized text,
 * tracks which one is open, and turns GUI collider names into actions. CreateWindow and
 * CreateOkPopup either queue a request for later or destroy the current window and build the new
 * one. Update hands out queued requests one at a time, and only while no window is open. Opening a
 * window switches TouchManager into its POPUP environment after saving the previous one.
 * DismissCurrentPopup later either reopens the window named in m_BackupButton or restores that
 * saved environment, then applies any GUI repositioning that UpdateGuiPos deferred.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopupManager : MonoBehaviour
{
    public PopupManager()
    {
    }

    /// <summary>
    /// Names every window the manager can show, and holds at most one current value. NO_WINDOW
    /// means nothing is open. It also serves as "no fallback" in m_BackupButton and as a wildcard
    /// in DestroyPopup. The same values name the window to return to when a chained popup is closed
    /// with its back button.
    /// </summary>
    public enum PopupWindow
    {
        NO_WINDOW,
        BUY_COINS,
        NO_COINS,
        UNLOCK_EP_2,
        UNLOCK_EP_3,
        UNLOCK_EP_4,
        UNLOCK_EP_5,
        UNLOCK_EP_COMING_SOON,
        EPISODE1_END,
        EPISODE2_END,
        EPISODE3_END,
        EPISODE4_END,
        EPISODE5_END,
        LEVEL_UP,
        OK_POPUP,
        MENU_OPTIONS,
        NEW_ACHIEVEMENT,
        RESET_PROFILE_CONFIRM,
        CREDITS_AND_PRIVACY,
        EXIT_APP_TO_WEB,
        ANDROID_BACKBUTTON_BACKTOMENU,
        ANDROID_BACKBUTTON_EXITAPP,
        BUY_FULL_VERSION,
        MORE_LEVELS_SCREEN
    }

    /// <summary>
    /// One queued popup request, kept in m_PopupList until Update finds it due and no other window
    /// is open.
    /// </summary>
    private struct DelayedPopups
    {
        /// <summary>
        /// The txt and note defaults let CreateWindow queue any theme without a text id. Only
        /// OK_POPUP entries use m_TextId when Update replays them.
        /// </summary>
        public DelayedPopups(float delay, PopupManager.PopupWindow type, StringConst.STR_KEY txt = StringConst.STR_KEY.EMPTY, string note = "")
        {
            this.m_DelayTime = delay;
            this.m_Type = type;
            this.m_TextId = txt;
            this.m_Note = note;
        }

        /// <summary>
        /// An absolute Time.time value, not a duration. Callers store Time.time + delay, so a 2
        /// second delay requested at time 10 becomes 12 and is due on the first frame after 12.
        /// </summary>
        public float m_DelayTime;

        public PopupManager.PopupWindow m_Type;

        public StringConst.STR_KEY m_TextId;

        /// <summary>
        /// Extra text passed through on replay: appended after the text id for OK popups, or given
        /// as addNote to CreateWindow (NEW_ACHIEVEMENT shows it under its title).
        /// </summary>
        public string m_Note;
    }

    /// <summary>
    /// Lazily creates the one instance on a new GameObject named "#PopupManager" on first call.
    /// Every later call returns that same component. Unity runs the component's Start before its
    /// first Update, and that is where the delay queue is created.
    /// </summary>
    public static PopupManager GetInstance()
    {
        if (PopupManager.m_Singleton == null)
        {
            PopupManager.m_GameObject = new GameObject("#PopupManager");
            PopupManager.m_Singleton = PopupManager.m_GameObject.AddComponent<PopupManager>();
        }
        return PopupManager.m_Singleton;
    }

    /// <summary>
    /// Creates the delay queue. CreateWindow and CreateOkPopup add to it whenever they get a
    /// positive delay, and Update reads it every frame.
    /// </summary>
    private void Start()
    {
        this.m_PopupList = new List<PopupManager.DelayedPopups>();
    }

    /// <summary>
    /// Run lazily on the first Update or the first window request, whichever comes first. It clears
    /// the current window and re-enables popups through the static m_DisablePopup flag; in this
    /// class only this method writes that flag.
    /// </summary>
    private void Init()
    {
        this.m_CurrentWindow = PopupManager.PopupWindow.NO_WINDOW;
        this.m_Initialized = true;
        PopupManager.m_DisablePopup = false;
    }

    /// <summary>
    /// Three jobs run each frame. First, at most one queued popup is shown, and only when nothing
    /// is open. Second, lazy initialization. Third, some windows are pinned to screen positions so
    /// they follow camera or resolution changes.
    /// </summary>
    private void Update()
    {
        // Only the head of the queue is checked, so entries come out in insertion order. An entry
        // queued later with an earlier due time waits until every entry ahead of it has been
        // shown. With nothing open, a head due at 12 is shown on the first frame where Time.time
        // passes 12.
        if (this.m_PopupList.Count > 0 && this.m_CurrentWindow == PopupManager.PopupWindow.NO_WINDOW && this.m_PopupList[0].m_DelayTime < Time.time)
        {
            if (this.m_PopupList[0].m_Type == PopupManager.PopupWindow.OK_POPUP)
            {
                // Replayed requests pass a zero delay so they are built at once instead of being
                // queued again.
                this.CreateOkPopup(this.m_PopupList[0].m_TextId, this.m_PopupList[0].m_Note, 0f);
            }
            else
            {
                this.CreateWindow(this.m_PopupList[0].m_Type, PopupManager.PopupWindow.NO_WINDOW, this.m_PopupList[0].m_Note, 0f);
            }
            // The entry is removed after the window call, even if that call returned early (popups
            // disabled or TouchManager loading), so such a request is dropped rather than retried.
            this.m_PopupList.RemoveAt(0);
        }
        if (!this.m_Initialized)
        {
            this.Init();
        }
        // This runs every frame while a window exists, and reapplies the positions set at
        // creation.
        if (this.m_PopupWindow != null)
        {
            switch (this.m_CurrentWindow)
            {
                case PopupManager.PopupWindow.ANDROID_BACKBUTTON_EXITAPP:
                case PopupManager.PopupWindow.BUY_FULL_VERSION:
                case PopupManager.PopupWindow.UNLOCK_EP_COMING_SOON:
                case PopupManager.PopupWindow.OK_POPUP:
                    {
                        // Only x and y follow the anchor, a point at half the screen width and 52%
                        // of its height. z is kept, so the -5 set in CreatePopup or the -30 set
                        // for the Android back-button popups stays in effect.
                        Vector3 position = this.m_PopupWindow.transform.position;
                        Vector3 anchor = InfoManager.GetInstance().GetOrthoCam().ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.5f, InfoManager.GetInstance().GetScreenHeight() * 0.52f, 0f));
                        position.x = anchor.x;
                        position.y = anchor.y;
                        this.m_PopupWindow.transform.position = position;
                        break;
                    }
                case PopupManager.PopupWindow.MORE_LEVELS_SCREEN:
                    {
                        // Same placement as InitMoreLevelsScreen: 49.2% of the screen width along
                        // the bottom edge, z forced to 0. On screens with an aspect ratio below
                        // 1.4, y is replaced by the fixed -4.41.
                        Vector3 position = InfoManager.GetInstance().GetOrthoCam().ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.492f, 0f, 0f));
                        position.z = 0f;
                        if (InfoManager.GetInstance().GetScreenAspectRatio() < 1.4f)
                        {
                            position.y = -4.41f;
                        }
                        this.m_PopupWindow.transform.position = position;
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// The window that is logically open. It can differ from what m_PopupWindow holds: the
    /// UNLOCK_EP themes end up as OK_POPUP, and LEVEL_UP builds no object at all.
    /// </summary>
    public PopupManager.PopupWindow m_CurrentWindow { get; private set; }

    /// <summary>
    /// Opens a window by theme. backup names the window that the exit button should reopen, addNote
    /// supplies extra text (used by NEW_ACHIEVEMENT), and a positive popupDelay queues the request
    /// instead. Requests are ignored while popups are disabled or TouchManager is in its LOADING
    /// environment. A request for the theme already current is logged and dropped. Otherwise the
    /// old window is destroyed before the new one is built.
    /// </summary>
    public void CreateWindow(PopupManager.PopupWindow theme, PopupManager.PopupWindow backup = PopupManager.PopupWindow.NO_WINDOW, string addNote = null, float popupDelay = 0f)
    {
        if (PopupManager.m_DisablePopup || TouchManager.GetInstance().m_Environment == TouchManager.Environment.LOADING)
        {
            return;
        }
        // The queued entry stores Time.time + popupDelay. The disabled and loading checks have
        // already run at this point, but they run again when Update replays the entry.
        if (popupDelay > 0f)
        {
            this.m_PopupList.Add(new PopupManager.DelayedPopups(Time.time + popupDelay, theme, StringConst.STR_KEY.EMPTY, addNote));
            return;
        }
        if (!this.m_Initialized)
        {
            this.Init();
        }
        // Re-requesting the open theme would otherwise destroy and rebuild the same window, and
        // would overwrite m_BackupButton.
        if (this.m_CurrentWindow == theme)
        {
            Debug.Log(" new window (" + theme + " is already opened, touch enviroment = " + TouchManager.GetInstance().m_Environment + ": at" + Time.time);
            return;
        }
        // Set before the switch, because the option and layout helpers called below
        // (UpdateOptionWindov, UpdateGuiPos) read m_CurrentWindow.
        this.m_CurrentWindow = theme;
        if (this.m_PopupWindow != null)
        {
            UnityEngine.Object.Destroy(this.m_PopupWindow);
        }
        // Only a later exit press reads this value, in DismissCurrentPopup, to decide whether to
        // reopen an earlier window.
        this.m_BackupButton = backup;
        switch (this.m_CurrentWindow)
        {
            case PopupManager.PopupWindow.BUY_COINS:
                this.m_PopupWindow = this.CreatePopup(TextsFile.GetText(StringConst.STR_KEY.POPUP_BUY_COINS_R1), TextsFile.GetText(StringConst.STR_KEY.BUTTON_BUNDLE) + " " + InfoManager.GetInstance().COINS_TRADE_DEAFULT + "# 0.99$ ", StringConst.STR_KEY.EMPTY, true);
                break;
            case PopupManager.PopupWindow.NO_COINS:
                this.m_PopupWindow = this.CreatePopup(TextsFile.GetText(StringConst.STR_KEY.POPUP_NO_COINS_R1), TextsFile.GetText(StringConst.STR_KEY.POPUP_NO_COINS_R2), StringConst.STR_KEY.EMPTY, true);
                break;
            case PopupManager.PopupWindow.EPISODE1_END:
                this.m_PopupWindow = this.CreateEpisodeEndPopup(StringConst.STR_KEY.EPISODE1_END);
                break;
            case PopupManager.PopupWindow.EPISODE2_END:
                this.m_PopupWindow = this.CreateEpisodeEndPopup(StringConst.STR_KEY.EPISODE2_END);
                break;
            case PopupManager.PopupWindow.EPISODE3_END:
                this.m_PopupWindow = this.CreateEpisodeEndPopup(StringConst.STR_KEY.EPISODE3_END);
                break;
            case PopupManager.PopupWindow.EPISODE4_END:
                this.m_PopupWindow = this.CreateEpisodeEndPopup(StringConst.STR_KEY.EPISODE4_END);
                break;
            // Becomes the current window but builds nothing.
            case PopupManager.PopupWindow.LEVEL_UP:
                break;
            // Each unlock theme reports its button press and then delegates to CreateOkPopup. That
            // call replaces m_CurrentWindow with OK_POPUP, so the rest of the flow treats the
            // result as a plain OK popup.
            case PopupManager.PopupWindow.UNLOCK_EP_2:
                InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.Episode2Locked);
                this.CreateOkPopup(StringConst.STR_KEY.UNLOCK_EP2_INFO, string.Empty, 0f);
                SfxManager.GetInstance().Play(SfxManager.Sounds.TS_LevelUnlocking_1a, 1f, 0.8f);
                break;
            case PopupManager.PopupWindow.UNLOCK_EP_3:
                InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.Episode3Locked);
                this.CreateOkPopup(StringConst.STR_KEY.UNLOCK_EP3_INFO, string.Empty, 0f);
                SfxManager.GetInstance().Play(SfxManager.Sounds.TS_LevelUnlocking_1a, 1f, 0.8f);
                break;
            case PopupManager.PopupWindow.UNLOCK_EP_4:
                InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.Episode4Locked);
                this.CreateOkPopup(StringConst.STR_KEY.UNLOCK_EP4_INFO, string.Empty, 0f);
                SfxManager.GetInstance().Play(SfxManager.Sounds.TS_LevelUnlocking_1a, 1f, 0.8f);
                break;
            case PopupManager.PopupWindow.UNLOCK_EP_5:
                this.CreateOkPopup(StringConst.STR_KEY.UNLOCK_EP5_INFO, string.Empty, 0f);
                SfxManager.GetInstance().Play(SfxManager.Sounds.TS_LevelUnlocking_1a, 1f, 0.8f);
                break;
            // A two-button popup whose confirm press opens the exit-to-web prompt, with this
            // window as its backup.
            case PopupManager.PopupWindow.UNLOCK_EP_COMING_SOON:
                InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.EpisodeCommingSoon);
                this.m_PopupWindow = this.CreatePopup(TextsFile.GetText(StringConst.STR_KEY.UNLOCK_EP3), TextsFile.GetText(StringConst.STR_KEY.CAPTION_UNLOCK_EP3), StringConst.STR_KEY.EMPTY, true);
                break;
            case PopupManager.PopupWindow.BUY_FULL_VERSION:
                InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.BuyFullVersion);
                // Uses the same title and buttons as EXIT_APP_TO_WEB. Only the current-window
                // value differs, and TouchHandling's confirm branch reads that value to pick the
                // full-version page.
                this.m_PopupWindow = this.CreatePopup(TextsFile.GetText(StringConst.STR_KEY.STR_EXIT_GAME) + "|||" + TextsFile.GetText(StringConst.STR_KEY.STR_ARE_YOU_SURE), null, StringConst.STR_KEY.YES, false);
                break;
            // Unlike the prefab popups, the options screen must first load the saved option flags
            // (isNew true), then move its close button through UpdateGuiPos.
            case PopupManager.PopupWindow.MENU_OPTIONS:
                this.m_PopupWindow = this.InitOptions();
                this.UpdateOptionWindov(true);
                this.UpdateGuiPos();
                break;
            case PopupManager.PopupWindow.MORE_LEVELS_SCREEN:
                this.m_PopupWindow = this.InitMoreLevelsScreen();
                this.UpdateGuiPos();
                break;
            case PopupManager.PopupWindow.RESET_PROFILE_CONFIRM:
                this.m_PopupWindow = this.CreatePopup(TextsFile.GetText(StringConst.STR_KEY.RESET_PROFILE_CONFIRM), null, StringConst.STR_KEY.YES, true);
                break;
            case PopupManager.PopupWindow.NEW_ACHIEVEMENT:
                // addNote is appended on its own line under the achievement heading. A null note
                // adds nothing to the concatenated string.
                this.m_PopupWindow = this.CreatePopup(TextsFile.GetText(StringConst.STR_KEY.NEW_ACHIEVEMENT) + "\n" + addNote, null, StringConst.STR_KEY.EMPTY, true);
                break;
            case PopupManager.PopupWindow.CREDITS_AND_PRIVACY:
                this.m_PopupWindow = this.CreateCreditsAndPrivacy();
                break;
            case PopupManager.PopupWindow.EXIT_APP_TO_WEB:
                this.m_PopupWindow = this.CreatePopup(TextsFile.GetText(StringConst.STR_KEY.STR_EXIT_GAME) + "|||" + TextsFile.GetText(StringConst.STR_KEY.STR_ARE_YOU_SURE), null, StringConst.STR_KEY.YES, false);
                break;
            case PopupManager.PopupWindow.ANDROID_BACKBUTTON_BACKTOMENU:
                // Both Android back-button prompts are pulled to local z -30, so they sit in front
                // of what is already on screen. Their cancel sound plays as they open.
                this.m_PopupWindow = this.CreatePopup(TextsFile.GetText(StringConst.STR_KEY.STR_EXIT_MENU) + "|||" + TextsFile.GetText(StringConst.STR_KEY.STR_ARE_YOU_SURE), null, StringConst.STR_KEY.YES, false);
                {
                    Vector3 localPosition = this.m_PopupWindow.transform.localPosition;
                    localPosition.z = -30f;
                    this.m_PopupWindow.transform.localPosition = localPosition;
                    PopupManager.playCancelSound();
                    break;
                }
            case PopupManager.PopupWindow.ANDROID_BACKBUTTON_EXITAPP:
                this.m_PopupWindow = this.CreatePopup(TextsFile.GetText(StringConst.STR_KEY.STR_EXIT_GAME) + "|||" + TextsFile.GetText(StringConst.STR_KEY.STR_ARE_YOU_SURE), null, StringConst.STR_KEY.YES, false);
                {
                    Vector3 localPosition = this.m_PopupWindow.transform.localPosition;
                    localPosition.z = -30f;
                    this.m_PopupWindow.transform.localPosition = localPosition;
                    PopupManager.playCancelSound();
                    break;
                }
        }
        // This runs even when the theme built nothing (LEVEL_UP). The method itself checks
        // m_PopupWindow before touching TouchManager.
        this.SetTouchEnviromentToPopup();
    }

    /// <summary>
    /// Shows a one-button message: the localized text for txtId followed directly by note. Unlike
    /// CreateWindow it has no same-window check, so it always rebuilds. It also ignores
    /// TouchManager's LOADING environment; only the disabled flag stops it. A positive delay queues
    /// an OK_POPUP entry that Update replays through this method.
    /// </summary>
    public void CreateOkPopup(StringConst.STR_KEY txtId, string note = "", float delay = 0f)
    {
        if (PopupManager.m_DisablePopup)
        {
            return;
        }
        if (delay > 0f)
        {
            this.m_PopupList.Add(new PopupManager.DelayedPopups(Time.time + delay, PopupManager.PopupWindow.OK_POPUP, txtId, note));
            return;
        }
        if (!this.m_Initialized)
        {
            this.Init();
        }
        // The backup window is left as it was. For the UNLOCK_EP themes it therefore keeps the
        // value stored by the CreateWindow call that led here.
        this.m_CurrentWindow = PopupManager.PopupWindow.OK_POPUP;
        if (this.m_PopupWindow != null)
        {
            UnityEngine.Object.Destroy(this.m_PopupWindow);
        }
        this.m_PopupWindow = this.CreatePopup(TextsFile.GetText(txtId) + note, null, StringConst.STR_KEY.EMPTY, true);
        this.SetTouchEnviromentToPopup();
    }

    /// <summary>
    /// Switches input to the popup environment. The previous environment is saved only when it is
    /// not POPUP already, so when one popup replaces another, the environment saved by the first
    /// popup survives and is what DismissCurrentPopup restores.
    /// </summary>
    private void SetTouchEnviromentToPopup()
    {
        if (this.m_PopupWindow != null)
        {
            if (TouchManager.GetInstance().m_Environment != TouchManager.Environment.POPUP)
            {
                this.m_SavedTouchEnviroment = TouchManager.GetInstance().m_Environment;
                // Called once, on the switch into POPUP, together with saving the environment.
                TouchManager.GetInstance().SkipTouchEndToShowPopup(false);
            }
            TouchManager.GetInstance().SetEnvironment(TouchManager.Environment.POPUP);
        }
    }

    /// <summary>
    /// Builds a generic dialog. With neither confirm text nor confirmId it loads the one-button
    /// prefab, whose only button says OK. Otherwise it loads the two-button prefab: confirmId
    /// (localized) wins over the literal confirm text for the confirm label. The object names set
    /// here are what TouchHandling compares against when choosing the exit sound.
    /// </summary>
    private GameObject CreatePopup(string title, string confirm = null, StringConst.STR_KEY confirmId = StringConst.STR_KEY.EMPTY, bool _AutoFormat = true)
    {
        GameObject popup;
        if (confirm != null || confirmId != StringConst.STR_KEY.EMPTY)
        {
            popup = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Game_Logic/GUI/_POPUP/gui_TwoButton", typeof(GameObject))) as GameObject;
            popup.name = "popupTwoButton";
        }
        else
        {
            popup = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Game_Logic/GUI/_POPUP/gui_OneButton", typeof(GameObject))) as GameObject;
            popup.name = "popupOneButton";
        }
        popup.transform.parent = this.gameObject.transform;
        // Centred horizontally at 52% of the screen height, with z -5. The child "_DimmScreen" is
        // then placed just behind the dialog, at local z 0.01.
        Vector3 position = InfoManager.GetInstance().GetOrthoCam().ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.5f, InfoManager.GetInstance().GetScreenHeight() * 0.52f, 0f));
        position.z = -5f;
        popup.transform.position = position;
        popup.transform.FindChild("_DimmScreen").transform.localPosition = new Vector3(0f, 0f, 0.01f);
        GameObject titleText;
        // Auto-format renders the title left-aligned and then wraps it to 90% of the half-width of
        // the "mid" piece. The title is raised by its own half-height above mid so that wrapped
        // rows grow upward. Without auto-format the title stays on one centred line at a fixed
        // offset.
        if (_AutoFormat)
        {
            titleText = TextManager.GetInstance().GetWord(title, TextManager.TextSkin.F_Normal, TextManager.Align.ALeft, null, 1f);
        }
        else
        {
            titleText = TextManager.GetInstance().GetWord(title, TextManager.TextSkin.F_Normal, TextManager.Align.ACenter, null, 1f);
        }
        titleText.name = "Title";
        titleText.transform.parent = popup.transform.FindChild("desk").transform;
        titleText.transform.localScale = Vector3.one * 0.28f;
        if (_AutoFormat)
        {
            TextManager.GetInstance().Wrapper(titleText, popup.transform.FindChild("desk").transform.FindChild("mid").renderer.bounds.extents.x * 0.9f, TextManager.Align.ACenter, 0.9f);
            titleText.transform.localPosition = popup.transform.FindChild("desk").transform.FindChild("mid").transform.localPosition + Vector3.forward * 0.2f + Vector3.up * (titleText.GetComponent<Boundary>().extents.y * 1f);
        }
        else
        {
            titleText.transform.localPosition = popup.transform.FindChild("desk").transform.FindChild("mid").transform.localPosition + new Vector3(0f, 0.15f, 0.01f);
        }
        if (confirm != null || confirmId != StringConst.STR_KEY.EMPTY)
        {
            string text = ((confirmId != StringConst.STR_KEY.EMPTY) ? TextsFile.GetText(confirmId) : confirm);
            // The back label depends on the confirm key: confirmId YES gives RESTORE on the back
            // button, and any other confirm gives CONTINUE.
            StringConst.STR_KEY backId = ((confirmId != StringConst.STR_KEY.YES) ? StringConst.STR_KEY.CONTINUE : StringConst.STR_KEY.RESTORE);
            GameObject confirmLabel = TextManager.GetInstance().GetWord(text, TextManager.TextSkin.F_Blue, TextManager.Align.ACenter, null, 1f);
            confirmLabel.name = "GET";
            confirmLabel.transform.parent = popup.transform;
            // Fits the label to a box. The scale makes the half-height 0.5, is then reduced if the
            // half-width would exceed 2.7, and is capped at 2. Example: extents (1.5, 0.25) give
            // 2, but 2 × 1.5 = 3 > 2.7, so the scale becomes 1.8. Extents (0.5, 0.1) give 5, which
            // is capped at 2.
            float scale = 0.5f / confirmLabel.GetComponent<Boundary>().extents.y;
            if (scale * confirmLabel.GetComponent<Boundary>().extents.x > 2.7f)
            {
                scale = 2.7f / confirmLabel.GetComponent<Boundary>().extents.x;
            }
            if (scale > 2f)
            {
                scale = 2f;
            }
            confirmLabel.transform.localScale = Vector3.one * scale;
            // Parented to the popup first and then moved under the "confirm" child, so "confirm"
            // must exist in the two-button prefab. The button's collider name is what
            // TouchHandling reacts to.
            confirmLabel.transform.parent = confirmLabel.transform.parent.Find("confirm").transform;
            confirmLabel.transform.localPosition = new Vector3(-0.01f, 0f, 0.01f);
            this.SetBackButton(backId, popup);
            // Two-button dialogs shrink the title from 0.28 to 0.25 to leave room for the second
            // button.
            titleText.transform.localScale = Vector3.one * 0.25f;
        }
        else
        {
            this.SetBackButton(StringConst.STR_KEY.OK, popup);
        }
        return popup;
    }

    /// <summary>
    /// Puts a localized label on the popup's "exit" child, sized by the same fit rule as the
    /// confirm label: half-height 0.5, half-width at most 2.7, scale at most 2. Every dialog from
    /// CreatePopup gets one, so an exit press is always available to dismiss it.
    /// </summary>
    public void SetBackButton(StringConst.STR_KEY txt, GameObject parent)
    {
        GameObject label = TextManager.GetInstance().GetWord(TextsFile.GetText(txt), TextManager.TextSkin.F_Blue, TextManager.Align.ACenter, null, 1f);
        label.name = "BACK";
        label.transform.parent = parent.transform;
        float scale = 0.5f / label.GetComponent<Boundary>().extents.y;
        if (scale * label.GetComponent<Boundary>().extents.x > 2.7f)
        {
            scale = 2.7f / label.GetComponent<Boundary>().extents.x;
        }
        if (scale > 2f)
        {
            scale = 2f;
        }
        label.transform.localScale = Vector3.one * scale;
        label.transform.parent = label.transform.parent.Find("exit").transform;
        label.transform.localPosition = new Vector3(-0.01f, 0f, 0.01f);
    }

    /// <summary>
    /// Destroys the window if type is the current one. NO_WINDOW matches whatever is open. It
    /// returns false and leaves everything alone on a mismatch. It does not restore the touch
    /// environment; DismissCurrentPopup does that.
    /// </summary>
    public bool DestroyPopup(PopupManager.PopupWindow type)
    {
        if (this.m_CurrentWindow == type || type == PopupManager.PopupWindow.NO_WINDOW)
        {
            UnityEngine.Object.Destroy(this.m_PopupWindow);
            this.m_PopupWindow = null;
            this.m_CurrentWindow = PopupManager.PopupWindow.NO_WINDOW;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Entry point for a GUI hit, identified by collider name. It returns false only when no popup
    /// window exists. Any other call returns true, including names that match no branch here, so
    /// with a popup open the hit is always reported as handled.
    /// </summary>
    public bool TouchHandling(string guiraycollidername)
    {
        if (!this.m_PopupWindow)
        {
            return false;
        }
        // A two-button dialog's exit is a cancel, so it gets the cancel sound. A one-button
        // dialog's exit is its OK button, so it gets the confirm sound. Either way, exit dismisses
        // with the back flag set, which can reopen m_BackupButton.
        if (guiraycollidername == "exit")
        {
            if (this.m_PopupWindow.name == "popupTwoButton")
            {
                PopupManager.playCancelSound();
            }
            else
            {
                PopupManager.playConfirmSound();
            }
            this.DismissCurrentPopup(true);
        }
        else if (guiraycollidername == "confirm")
        {
            switch (this.m_CurrentWindow)
            {
                case PopupManager.PopupWindow.NO_COINS:
                    // The backup window is carried over, so closing the buy-coins window returns
                    // where the no-coins one would have.
                    this.CreateWindow(PopupManager.PopupWindow.BUY_COINS, this.m_BackupButton, null, 0f);
                    break;
                case PopupManager.PopupWindow.UNLOCK_EP_COMING_SOON:
                    // The page is stored before the prompt opens, because the prompt's own confirm
                    // press (the EXIT_APP_TO_WEB case) reads m_GoToWebPage later.
                    this.m_GoToWebPage = Main.WEB.CYTERA_GAMES;
                    this.CreateWindow(PopupManager.PopupWindow.EXIT_APP_TO_WEB, PopupManager.PopupWindow.UNLOCK_EP_COMING_SOON, null, 0f);
                    break;
                case PopupManager.PopupWindow.EXIT_APP_TO_WEB:
                    // The web prompt is reopened-from only when it came from the credits screen.
                    // The credits links set that backup, while the coming-soon route does not, so
                    // after leaving for the page the credits screen is still there.
                    this.DismissCurrentPopup(this.m_BackupButton == PopupManager.PopupWindow.CREDITS_AND_PRIVACY);
                    Main.GoToWeb(this.m_GoToWebPage);
                    break;
                case PopupManager.PopupWindow.BUY_FULL_VERSION:
                    // Options and more-levels are rebuilt after the purchase page is opened. From
                    // anywhere else, the prompt just closes.
                    this.DismissCurrentPopup(this.m_BackupButton == PopupManager.PopupWindow.MENU_OPTIONS || this.m_BackupButton == PopupManager.PopupWindow.MORE_LEVELS_SCREEN);
                    Main.GoToWeb(Main.WEB.GAME_FULL_VERSION);
                    break;
                case PopupManager.PopupWindow.EPISODE1_END:
                case PopupManager.PopupWindow.EPISODE2_END:
                case PopupManager.PopupWindow.EPISODE3_END:
                case PopupManager.PopupWindow.EPISODE4_END:
                    this.DismissCurrentPopup(false);
                    // Closing an episode-end popup loads level 0 through the loading screen.
                    LoadingScreenManager.GetInstance().LoadLevel(0, null);
                    break;
                case PopupManager.PopupWindow.CREDITS_AND_PRIVACY:
                    InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.CreditsAndPrivacyReturn);
                    this.DismissCurrentPopup(false);
                    // Closing credits rebuilds the options screen, because credits are opened from
                    // the options "unlockAll" button.
                    this.CreateWindow(PopupManager.PopupWindow.MENU_OPTIONS, PopupManager.PopupWindow.NO_WINDOW, null, 0f);
                    PopupManager.playCancelSound();
                    return true;
                case PopupManager.PopupWindow.MENU_OPTIONS:
                    InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.OptionsReturn);
                    // The level-select menu hidden by InitOptions is shown again. While the menu
                    // is in episode select, its "_gui_episodes_back" child is then turned off.
                    InfoManager.GetInstance().SetVisibility(LevelSelectionManager.GetInstance().m_GUIMenu.transform, true);
                    if (LevelSelectionManager.GetInstance().m_MenuState == LevelSelectionManager.MenuState.MS_EPISODE_SELECT)
                    {
                        LevelSelectionManager.GetInstance().m_GUIMenu.transform.Find("_gui_episodes_back").gameObject.active = false;
                    }
                    this.DismissCurrentPopup(false);
                    LevelSelectionManager.GetInstance().HideMenu(false, false);
                    LevelSelectionManager.GetInstance().SetLocalizedTexts(true);
                    PopupManager.playCancelSound();
                    return true;
                case PopupManager.PopupWindow.MORE_LEVELS_SCREEN:
                    InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.MoreLevelsReturn);
                    InfoManager.GetInstance().SetVisibility(LevelSelectionManager.GetInstance().m_GUIMenu.transform, true);
                    if (LevelSelectionManager.GetInstance().m_MenuState == LevelSelectionManager.MenuState.MS_EPISODE_SELECT)
                    {
                        LevelSelectionManager.GetInstance().m_GUIMenu.transform.Find("_gui_episodes_back").gameObject.active = false;
                    }
                    // The same menu restore as the options return, but without refreshing
                    // localized texts, since this screen has no language control.
                    LevelSelectionManager.GetInstance().HideMenu(false, false);
                    this.DismissCurrentPopup(false);
                    PopupManager.playCancelSound();
                    return true;
                case PopupManager.PopupWindow.NEW_ACHIEVEMENT:
                    this.DismissCurrentPopup(false);
                    // The achievements manager is asked for its next popup after this one closes,
                    // so several achievements appear one after another.
                    InfoManager.GetInstance().GetAchievmentsManager().GetNextPopup();
                    break;
                case PopupManager.PopupWindow.RESET_PROFILE_CONFIRM:
                    InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.OptionsReset);
                    // The profile is reset before the menu is shown again. The second HideMenu
                    // argument here is true, unlike the plain returns.
                    LevelSelectionManager.GetInstance().ResetProfile();
                    this.DismissCurrentPopup(false);
                    InfoManager.GetInstance().SetVisibility(LevelSelectionManager.GetInstance().m_GUIMenu.transform, true);
                    LevelSelectionManager.GetInstance().HideMenu(false, true);
                    LevelSelectionManager.GetInstance().SetLocalizedTexts(true);
                    break;
                case PopupManager.PopupWindow.ANDROID_BACKBUTTON_EXITAPP:
                    // TouchManager is flagged as quitting before Application.Quit is called.
                    TouchManager.GetInstance().SetAppQuitting(true);
                    Application.Quit();
                    Debug.Log("EXIT APP at: " + Time.time);
                    break;
                case PopupManager.PopupWindow.ANDROID_BACKBUTTON_BACKTOMENU:
                    this.DismissCurrentPopup(false);
                    // This dismiss first passes the saved environment back with false, inside
                    // DismissCurrentPopup, and then again here with true.
                    TouchManager.GetInstance().GoBackToAppFromGeneralPopup(this.m_SavedTouchEnviroment, true);
                    break;
            }
            PopupManager.playConfirmSound();
        }
        else if (guiraycollidername == "musicOnOff")
        {
            // The flag flips first so the checkbox redraw shows the new state. The option is
            // stored as 1 or 0 and the profile is saved at once.
            this.m_MusicOn = !this.m_MusicOn;
            this.UpdateOptionWindov(false);
            if (this.m_MusicOn)
            {
                InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.OptionsMusicON);
                InfoManager.GetInstance().SetOption(InfoManager.OptionsMenu.MUSIC, 1);
                SfxManager.GetInstance().Play(SfxManager.Sounds.TS_OptionOn_1a, 1f, 0.8f);
            }
            else
            {
                InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.OptionsMusicOFF);
                InfoManager.GetInstance().SetOption(InfoManager.OptionsMenu.MUSIC, 0);
                SfxManager.GetInstance().Play(SfxManager.Sounds.TS_OptionOff_1a, 1f, 0.8f);
            }
            InfoManager.GetInstance().Save();
        }
        else if (guiraycollidername == "sfxOnOff")
        {
            this.m_SfxOn = !this.m_SfxOn;
            this.UpdateOptionWindov(false);
            if (this.m_SfxOn)
            {
                InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.OptionsSFXON);
                InfoManager.GetInstance().SetOption(InfoManager.OptionsMenu.SOUNDS, 1);
                SfxManager.GetInstance().Play(SfxManager.Sounds.TS_OptionOn_1a, 1f, 0.8f);
            }
            else
            {
                // When effects are switched off, the off sound is played before SOUNDS is set to
                // 0. When they are switched on, the option is set first.
                SfxManager.GetInstance().Play(SfxManager.Sounds.TS_OptionOff_1a, 1f, 0.8f);
                InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.OptionsSFXOFF);
                InfoManager.GetInstance().SetOption(InfoManager.OptionsMenu.SOUNDS, 0);
            }
            InfoManager.GetInstance().Save();
        }
        else if (guiraycollidername == "language")
        {
            // The language index advances, then the profile is saved. ShiftLanguage also rewrites
            // the option labels in the new language.
            this.ShiftLanguage();
            InfoManager.GetInstance().Save();
            PopupManager.playConfirmSound();
        }
        else if (guiraycollidername == "resetProfile")
        {
            // The options screen is the backup, so cancelling the reset prompt reopens the
            // options.
            this.CreateWindow(PopupManager.PopupWindow.RESET_PROFILE_CONFIRM, PopupManager.PopupWindow.MENU_OPTIONS, null, 0f);
            PopupManager.playConfirmSound();
        }
        else if (guiraycollidername == "gui_button_buyfullversion")
        {
            InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.BuyFullVersion);
            Main.GoToWeb(Main.WEB.GAME_FULL_VERSION);
            PopupManager.playConfirmSound();
        }
        else if (guiraycollidername == "unlockAll")
        {
            InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.CreditsAndPrivacy);
            this.CreateWindow(PopupManager.PopupWindow.CREDITS_AND_PRIVACY, PopupManager.PopupWindow.NO_WINDOW, null, 0f);
            PopupManager.playConfirmSound();
        }
        else if (guiraycollidername == "term")
        {
            InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.TermsOfUse);
            // The term, privacy, customer-support and visit-us branches differ only in the stored
            // page. Each opens the web prompt with credits as backup, so cancelling returns to
            // credits.
            this.m_GoToWebPage = Main.WEB.CYTERA_TERMS;
            this.CreateWindow(PopupManager.PopupWindow.EXIT_APP_TO_WEB, PopupManager.PopupWindow.CREDITS_AND_PRIVACY, null, 0f);
            PopupManager.playConfirmSound();
        }
        else if (guiraycollidername == "privacy")
        {
            InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.PrivacyPolicies);
            this.m_GoToWebPage = Main.WEB.CYTERA_PRIVACY;
            this.CreateWindow(PopupManager.PopupWindow.EXIT_APP_TO_WEB, PopupManager.PopupWindow.CREDITS_AND_PRIVACY, null, 0f);
            PopupManager.playConfirmSound();
        }
        else if (guiraycollidername == "CustomerSupport")
        {
            InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.CyteraCustomerSupport);
            this.m_GoToWebPage = Main.WEB.CYTERA_CUSTOMER_SUPPORT;
            this.CreateWindow(PopupManager.PopupWindow.EXIT_APP_TO_WEB, PopupManager.PopupWindow.CREDITS_AND_PRIVACY, null, 0f);
            PopupManager.playConfirmSound();
        }
        else if (guiraycollidername == "CyteraVisitUs")
        {
            InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.CyteraVisitUs);
            this.m_GoToWebPage = Main.WEB.CYTERA_VISIT_US;
            this.CreateWindow(PopupManager.PopupWindow.EXIT_APP_TO_WEB, PopupManager.PopupWindow.CREDITS_AND_PRIVACY, null, 0f);
            PopupManager.playConfirmSound();
        }
        return true;
    }

    /// <summary>
    /// Cycles m_LangId through 0 to 6: for example 5 becomes 6, and 6 becomes 7, which wraps to 0.
    /// The button-press report uses the ButtonType member that lies m_LangId places after
    /// OptionsLanguageEnglish. The value is stored as the LANGUAGE option and the option window is
    /// redrawn.
    /// </summary>
    private void ShiftLanguage()
    {
        this.m_LangId++;
        if (this.m_LangId >= 7)
        {
            this.m_LangId = 0;
        }
        InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.OptionsLanguageEnglish + this.m_LangId);
        InfoManager.GetInstance().SetOption(InfoManager.OptionsMenu.LANGUAGE, this.m_LangId);
        this.UpdateOptionWindov(false);
    }

    /// <summary>
    /// Closes the current popup. With backButon set and a backup window stored, it rebuilds that
    /// window and returns. Only MENU_OPTIONS, CREDITS_AND_PRIVACY, MORE_LEVELS_SCREEN and
    /// UNLOCK_EP_COMING_SOON are rebuilt this way. In every other case it restores the input
    /// environment saved when the popup opened, then runs any GUI reposition that was requested
    /// while it was open.
    /// </summary>
    private void DismissCurrentPopup(bool backButon = false)
    {
        if (this.m_CurrentWindow == PopupManager.PopupWindow.ANDROID_BACKBUTTON_EXITAPP || this.m_CurrentWindow == PopupManager.PopupWindow.ANDROID_BACKBUTTON_BACKTOMENU)
        {
            // The Android back-button prompts return input through TouchManager. The final
            // SetEnvironment below still runs as well.
            TouchManager.GetInstance().GoBackToAppFromGeneralPopup(this.m_SavedTouchEnviroment, false);
        }
        this.DestroyPopup(PopupManager.PopupWindow.NO_WINDOW);
        this.m_CurrentWindow = PopupManager.PopupWindow.NO_WINDOW;
        // On the rebuild paths the touch environment is still POPUP. SetTouchEnviromentToPopup
        // therefore keeps the saved value, and returning early leaves the restore to the rebuilt
        // window's own dismissal.
        if (backButon && this.m_BackupButton != PopupManager.PopupWindow.NO_WINDOW)
        {
            if (this.m_BackupButton == PopupManager.PopupWindow.MENU_OPTIONS)
            {
                this.CreateWindow(PopupManager.PopupWindow.MENU_OPTIONS, PopupManager.PopupWindow.NO_WINDOW, null, 0f);
                return;
            }
            if (this.m_BackupButton == PopupManager.PopupWindow.CREDITS_AND_PRIVACY)
            {
                this.CreateWindow(PopupManager.PopupWindow.CREDITS_AND_PRIVACY, PopupManager.PopupWindow.NO_WINDOW, null, 0f);
                return;
            }
            switch (this.m_BackupButton)
            {
                case PopupManager.PopupWindow.MORE_LEVELS_SCREEN:
                    this.CreateWindow(PopupManager.PopupWindow.MORE_LEVELS_SCREEN, PopupManager.PopupWindow.NO_WINDOW, null, 0f);
                    return;
                case PopupManager.PopupWindow.UNLOCK_EP_COMING_SOON:
                    this.CreateWindow(PopupManager.PopupWindow.UNLOCK_EP_COMING_SOON, PopupManager.PopupWindow.NO_WINDOW, null, 0f);
                    return;
            }
        }
        TouchManager.GetInstance().SetEnvironment(this.m_SavedTouchEnviroment);
        // UpdateGuiPos sets this flag whenever it runs. The InfoManager layout update is applied
        // here once, when input returns to the game, and the flag is then cleared.
        if (this.m_WasThereAnyResolutionChange)
        {
            InfoManager.GetInstance().UpdateGuiPos();
            this.m_WasThereAnyResolutionChange = false;
        }
    }

    /// <summary>
    /// Builds the full-screen options window. The level-select menu is hidden, the banner and buy
    /// button are shown and sound is initialized. The prefab is centred on screen, its top panel is
    /// pinned 0.71 below the top edge and its bottom panel is pushed down by a quarter of its own
    /// height. The caller then fills checkbox states through UpdateOptionWindov and places the
    /// close button through UpdateGuiPos.
    /// </summary>
    private GameObject InitOptions()
    {
        LevelSelectionManager.GetInstance().HideMenu(true, false);
        LevelSelectionManager.GetInstance().ShowBanerAndBuy(true);
        SfxManager.GetInstance().Init();
        GameObject options = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Game_Logic/GUI/_POPUP/gui_popup_options", typeof(GameObject))) as GameObject;
        options.name = "gui_popup_options";
        options.transform.parent = this.gameObject.transform;
        Vector3 position = InfoManager.GetInstance().GetOrthoCam().ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.5f, InfoManager.GetInstance().GetScreenHeight() * 0.5f, 0f));
        options.transform.position = position;
        options.transform.Find("confirm").localScale = Vector3.one * 1.08f;
        options.transform.FindChild("gui_bar_episodename").gameObject.active = false;
        Camera orthoCam = InfoManager.GetInstance().GetOrthoCam();
        GameObject panel = options.transform.FindChild("gui_panel_top").gameObject;
        position = orthoCam.ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.5f, InfoManager.GetInstance().GetScreenHeight(), 0f));
        position.y -= 0.71f;
        panel.transform.position = position;
        panel = options.transform.FindChild("gui_panel_bottom").gameObject;
        position = orthoCam.ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.5f, 0f, 0f));
        // extents are half sizes, so doubling gives the panel's full height. Example: a panel 2
        // units tall moves down 0.5 from the screen bottom, letting part of it sit below the edge.
        Vector3 size = panel.renderer.bounds.extents * 2f;
        position.y -= size.y * 0.25f;
        panel.transform.position = position;
        this.WriteTextsToOptionsButtons(options);
        return options;
    }

    /// <summary>
    /// Relabels the language, reset-profile and credits buttons in the current language. This runs
    /// on every option redraw, so any existing first child of each button is destroyed before the
    /// new label is added; otherwise labels would stack with each language change.
    /// </summary>
    private void WriteTextsToOptionsButtons(GameObject opt)
    {
        if (opt.transform.FindChild("language").transform.childCount > 0)
        {
            UnityEngine.Object.Destroy(opt.transform.FindChild("language").transform.GetChild(0).gameObject);
        }
        GameObject languageLabel = TextManager.GetInstance().GetWord(TextsFile.GetText(StringConst.STR_KEY.LANGUAGE), TextManager.TextSkin.F_Normal, TextManager.Align.ACenter, null, 1f);
        languageLabel.transform.parent = opt.transform.FindChild("language").transform;
        Vector3 size = opt.transform.FindChild("language").renderer.bounds.extents * 2f;
        Vector3 position = Vector3.zero;
        // The x nudge is 1% of the language button's full width. y and z are small fixed offsets
        // in the button's local space.
        position.x += size.x * 0.01f;
        position.z = 0.01f;
        position.y = 0.007f;
        languageLabel.transform.localPosition = position;
        languageLabel.transform.localScale = Vector3.one * 0.25f;
        if (opt.transform.FindChild("resetProfile").transform.childCount > 0)
        {
            UnityEngine.Object.Destroy(opt.transform.FindChild("resetProfile").transform.GetChild(0).gameObject);
        }
        GameObject resetLabel = TextManager.GetInstance().GetWord(TextsFile.GetText(StringConst.STR_KEY.RESET_PROFILE), TextManager.TextSkin.F_Blue, TextManager.Align.ACenter, null, 1f);
        resetLabel.transform.parent = opt.transform.FindChild("resetProfile").transform;
        resetLabel.transform.localPosition = Vector3.zero + Vector3.up * 0.009f;
        resetLabel.transform.localScale = Vector3.one * 0.2f;
        if (opt.transform.FindChild("unlockAll").transform.childCount > 0)
        {
            UnityEngine.Object.Destroy(opt.transform.FindChild("unlockAll").transform.GetChild(0).gameObject);
        }
        GameObject creditsLabel = TextManager.GetInstance().GetWord(TextsFile.GetText(StringConst.STR_KEY.STR_CREDITS_TITLE), TextManager.TextSkin.F_Blue, TextManager.Align.ALeft, null, 1f);
        creditsLabel.transform.parent = opt.transform.FindChild("unlockAll").transform;
        creditsLabel.transform.localScale = Vector3.one * 0.17f;
        // The credits label is wrapped to the half-width of its button. A wrapped label, with more
        // than one row, is raised 0.03 instead of 0.012 so both rows stay on the button.
        TextManager.GetInstance().Wrapper(creditsLabel, creditsLabel.transform.parent.renderer.bounds.extents.x, TextManager.Align.ACenter, 0.8f);
        creditsLabel.transform.localPosition = Vector3.zero + ((creditsLabel.GetComponent<Boundary>().GetTextData().m_Rows > 1) ? (Vector3.up * 0.03f) : (Vector3.up * 0.012f));
    }

    /// <summary>
    /// Redraws the options checkboxes from m_MusicOn and m_SfxOn. With isNew, those flags and
    /// m_LangId are first loaded from saved options; an option value of 1 means on. It does nothing
    /// when no window is open, which is why TouchHandling can call it after each toggle.
    /// </summary>
    private void UpdateOptionWindov(bool isNew)
    {
        if (this.m_PopupWindow == null || this.m_CurrentWindow == PopupManager.PopupWindow.NO_WINDOW)
        {
            return;
        }
        if (isNew)
        {
            this.m_MusicOn = (InfoManager.GetInstance().GetOptionValue(InfoManager.OptionsMenu.MUSIC) == 1);
            this.m_SfxOn = (InfoManager.GetInstance().GetOptionValue(InfoManager.OptionsMenu.SOUNDS) == 1);
            this.m_LangId = InfoManager.GetInstance().GetOptionValue(InfoManager.OptionsMenu.LANGUAGE);
            this.m_OriginalLangId = this.m_LangId;
        }
        // Each toggle has a checked and an unchecked child; exactly one of the two is active after
        // this.
        if (this.m_MusicOn)
        {
            this.m_PopupWindow.transform.FindChild("musicOnOff").transform.FindChild("gui_button_unchecked").gameObject.active = false;
            this.m_PopupWindow.transform.FindChild("musicOnOff").transform.FindChild("gui_button_checked").gameObject.active = true;
        }
        else
        {
            this.m_PopupWindow.transform.FindChild("musicOnOff").transform.FindChild("gui_button_unchecked").gameObject.active = true;
            this.m_PopupWindow.transform.FindChild("musicOnOff").transform.FindChild("gui_button_checked").gameObject.active = false;
        }
        if (this.m_SfxOn)
        {
            this.m_PopupWindow.transform.FindChild("sfxOnOff").transform.FindChild("gui_button_unchecked").gameObject.active = false;
            this.m_PopupWindow.transform.FindChild("sfxOnOff").transform.FindChild("gui_button_checked").gameObject.active = true;
        }
        else
        {
            this.m_PopupWindow.transform.FindChild("sfxOnOff").transform.FindChild("gui_button_unchecked").gameObject.active = true;
            this.m_PopupWindow.transform.FindChild("sfxOnOff").transform.FindChild("gui_button_checked").gameObject.active = false;
        }
        this.WriteTextsToOptionsButtons(this.m_PopupWindow);
        // The labels and the menu's buy-full-version text are refreshed on every redraw, so a
        // language change shows up at once.
        LevelSelectionManager.GetInstance().UpdateBuyFullButtonText();
    }

    /// <summary>
    /// These sound helpers use the same fixed arguments, 1f and 0.8f, as every other
    /// SfxManager.Play call in this class.
    /// </summary>
    public static void playSfx(SfxManager.Sounds _sound)
    {
        SfxManager.GetInstance().Play(_sound, 1f, 0.8f);
    }

    public static void playConfirmSound()
    {
        SfxManager.GetInstance().Play(SfxManager.Sounds.TS_Button1_1a, 1f, 0.8f);
    }

    public static void playCancelSound()
    {
        SfxManager.GetInstance().Play(SfxManager.Sounds.TS_Revert_1a, 1f, 0.8f);
    }

    /// <summary>
    /// Builds the "more levels" screen. It hides the menu and its "menuOptions" child and shows the
    /// banner, then places the prefab as Update does. On screens with an aspect ratio below 1.4 it
    /// uses the fixed y and enlarges the screenshots to 7. It then adds a caption and three
    /// star-and-text rows to the features table.
    /// </summary>
    private GameObject InitMoreLevelsScreen()
    {
        LevelSelectionManager.GetInstance().HideMenu(true, false);
        LevelSelectionManager.GetInstance().m_GUIMenu.transform.FindChild("menuOptions").gameObject.active = false;
        LevelSelectionManager.GetInstance().ShowBanerAndBuy(true);
        Camera orthoCam = InfoManager.GetInstance().GetOrthoCam();
        GameObject screen = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Game_Logic/GUI/_POPUP/gui_more_levels", typeof(GameObject))) as GameObject;
        Vector3 position = orthoCam.ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.492f, 0f, 0f));
        position.z = 0f;
        if (InfoManager.GetInstance().GetScreenAspectRatio() < 1.4f)
        {
            position.y = -4.41f;
            screen.transform.FindChild("gui_litescreenshots").transform.localScale = Vector3.one * 7f;
        }
        screen.transform.position = position;
        // The animation speed is the inverse of the in-game time scale. With m_InGameTimeScale 0.5
        // the clip plays at speed 2.
        screen.transform.FindChild("gui_litescreenshots").animation["Take 001"].speed = 1f / InfoManager.GetInstance().m_InGameTimeScale;
        Transform features = screen.transform.FindChild("gui_litescreenshots").transform.FindChild("gui_lite_tablefeatures").transform;
        GameObject caption = TextManager.GetInstance().GetWord(TextsFile.GetText(StringConst.STR_KEY.ML_CAPTION), TextManager.TextSkin.F_Blue, TextManager.Align.ACenter, null, 1f);
        caption.transform.parent = features;
        Vector3 localPosition = new Vector3(-0.0117f, 0.163f, 0.1f);
        caption.transform.localPosition = localPosition;
        caption.transform.localScale = Vector3.one * 0.21f;
        // Rows are wrapped to the table's half-width times wrapFactor: 1.15, or 1.2 on screens
        // with an aspect ratio below 1.4. Each row sits 0.06 left of its star and is raised 0.016
        // when it wraps to more than one row.
        float rowScale = 0.2f;
        float wrapFactor = 1.15f;
        if (InfoManager.GetInstance().GetScreenAspectRatio() < 1.4f)
        {
            wrapFactor = 1.2f;
        }
        GameObject star1 = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Game_Logic/GUI/_POPUP/gui_lite_star01", typeof(GameObject))) as GameObject;
        star1.transform.parent = features;
        localPosition = new Vector3(0.454f, 0.083f, 0.01f);
        star1.transform.localScale = Vector3.one;
        star1.transform.localPosition = localPosition;
        GameObject row1 = TextManager.GetInstance().GetWord(TextsFile.GetText(StringConst.STR_KEY.ML_ROW1), TextManager.TextSkin.F_White, TextManager.Align.ALeft, null, 1f);
        TextManager.GetInstance().Wrapper(row1, features.renderer.bounds.extents.x * wrapFactor, TextManager.Align.ALeft, 1.1f);
        row1.transform.parent = features;
        row1.transform.localPosition = localPosition + Vector3.left * 0.06f + Vector3.up * ((row1.GetComponent<Boundary>().GetTextData().m_Rows > 1) ? 0.016f : 0f);
        row1.transform.localScale = Vector3.one * rowScale;
        GameObject star2 = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Game_Logic/GUI/_POPUP/gui_lite_star02", typeof(GameObject))) as GameObject;
        star2.transform.parent = features;
        localPosition = new Vector3(0.454f, -0.0074f, 0.01f);
        star2.transform.localScale = Vector3.one;
        star2.transform.localPosition = localPosition;
        GameObject row2 = TextManager.GetInstance().GetWord(TextsFile.GetText(StringConst.STR_KEY.ML_ROW2), TextManager.TextSkin.F_White, TextManager.Align.ALeft, null, 1f);
        TextManager.GetInstance().Wrapper(row2, features.renderer.bounds.extents.x * wrapFactor, TextManager.Align.ALeft, 1.1f);
        row2.transform.parent = features;
        row2.transform.localPosition = localPosition + Vector3.left * 0.06f + Vector3.up * ((row2.GetComponent<Boundary>().GetTextData().m_Rows > 1) ? 0.016f : 0f);
        row2.transform.localScale = Vector3.one * rowScale;
        GameObject star3 = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Game_Logic/GUI/_POPUP/gui_lite_star03", typeof(GameObject))) as GameObject;
        star3.transform.parent = features;
        localPosition = new Vector3(0.454f, -0.102f, 0.01f);
        star3.transform.localScale = Vector3.one;
        star3.transform.localPosition = localPosition;
        GameObject row3 = TextManager.GetInstance().GetWord(TextsFile.GetText(StringConst.STR_KEY.ML_ROW3), TextManager.TextSkin.F_White, TextManager.Align.ALeft, null, 1f);
        TextManager.GetInstance().Wrapper(row3, features.renderer.bounds.extents.x * wrapFactor, TextManager.Align.ALeft, 1.1f);
        row3.transform.parent = features;
        row3.transform.localPosition = localPosition + Vector3.left * 0.06f + Vector3.up * ((row3.GetComponent<Boundary>().GetTextData().m_Rows > 1) ? 0.016f : 0f);
        row3.transform.localScale = Vector3.one * rowScale;
        return screen;
    }

    /// <summary>
    /// Builds the episode-finished popup. It hides its dim screen and the buy-full button, starts
    /// fireworks and hides the score reward screen. The prefab's "exit" child is renamed "confirm",
    /// so its press goes through TouchHandling's episode-end case and loads level 0.
    /// </summary>
    public GameObject CreateEpisodeEndPopup(StringConst.STR_KEY _text)
    {
        GameObject popup = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Game_Logic/GUI/_POPUP/EpisodeFinished", typeof(GameObject))) as GameObject;
        Transform panel = popup.transform.FindChild("gui_episodefinished").transform.FindChild("gui_episodefinished").transform;
        popup.transform.FindChild("_DimmScreen").gameObject.active = false;
        if (GameObject.Find("gui_BuyFullButton") != null)
        {
            GUI_Effects.ActiveTransform(GameObject.Find("gui_BuyFullButton").transform, false);
        }
        GameObject confirm = popup.transform.FindChild("exit").gameObject;
        confirm.name = "confirm";
        confirm.transform.parent = panel;
        GameObject continueLabel = TextManager.GetInstance().GetWord(TextsFile.GetText(StringConst.STR_KEY.CONTINUE), TextManager.TextSkin.F_Yellow, TextManager.Align.ACenter, null, 1f);
        continueLabel.transform.parent = confirm.transform;
        continueLabel.transform.localPosition = new Vector3(-0.01f, 0f, 0.01f);
        InfoManager.GetInstance().FireworksEffect(InfoManager.FireworksType.EPISODE_FINISHED);
        continueLabel.transform.localScale = Vector3.one * 0.25f;
        GameObject congratulations = TextManager.GetInstance().GetWord(TextsFile.GetText(StringConst.STR_KEY.CONGRATULATIONS), TextManager.TextSkin.F_Yellow, TextManager.Align.ACenter, null, 1f);
        congratulations.transform.parent = panel;
        congratulations.transform.localScale = Vector3.one * 0.26f;
        congratulations.transform.localPosition = new Vector3(0f, 0.2f, 0.01f);
        // The message always shows EPISODE_END_FREE; the key passed in is replaced here, so every
        // episode shows the same text.
        _text = StringConst.STR_KEY.EPISODE_END_FREE;
        GameObject message = TextManager.GetInstance().GetWord(TextsFile.GetText(_text), TextManager.TextSkin.F_White, TextManager.Align.ACenter, null, 1f);
        message.transform.parent = panel;
        message.transform.localScale = Vector3.one * 0.15f;
        message.transform.localPosition = new Vector3(0f, 0.112f, 0.01f);
        TextManager.GetInstance().Wrapper(message, panel.renderer.bounds.extents.x * 1.1f, TextManager.Align.ACenter, 1f);
        ScoreManager.GetInstance().HideRewardScreen();
        SfxManager.GetInstance().Play(SfxManager.Sounds.TS_Stage_Cleared_1a, 1f, 0.8f);
        return popup;
    }

    /// <summary>
    /// Builds the credits screen and anchors its parts to screen edges. The top bar sits at the top
    /// edge, the bottom panel a quarter of its height below the bottom edge, and three figures at
    /// the corners. The close button is renamed "confirm" and moved to the top-left corner. The
    /// terms and privacy buttons sit along the bottom at 25% and 75% of the width. A white credits
    /// block is added, and two of its rows are replaced by clickable link labels.
    /// </summary>
    private GameObject CreateCreditsAndPrivacy()
    {
        LevelSelectionManager.GetInstance().ShowBanerAndBuy(false);
        GameObject credits = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Game_Logic/GUI/_POPUP/CreditsAndPrivacy", typeof(GameObject))) as GameObject;
        Camera orthoCam = InfoManager.GetInstance().GetOrthoCam();
        GameObject part = credits.transform.FindChild("top").gameObject;
        Vector3 position = orthoCam.ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.5f, InfoManager.GetInstance().GetScreenHeight(), 0f)) + Vector3.down * 0.1f;
        part.transform.position = position;
        part = credits.transform.FindChild("down").gameObject;
        position = orthoCam.ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.5f, 0f, 0f));
        Vector3 size = credits.transform.FindChild("down").transform.FindChild("gui_panel_bottom").renderer.bounds.extents * 2f;
        position.y -= size.y * 0.25f;
        part.transform.position = position;
        Vector3 localPosition = part.transform.localPosition;
        localPosition.z = 0f;
        part.transform.localPosition = localPosition;
        part = part.transform.FindChild("gui_menu_alien01").gameObject;
        Vector3 extents = part.renderer.bounds.extents;
        position = orthoCam.ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth(), 0f, 0f));
        position.x -= extents.x * 1.3f;
        position.y += extents.y * 1.6f;
        position.z = -0.05f;
        part.transform.position = position;
        part = credits.transform.FindChild("down").gameObject.transform.FindChild("gui_menu_alien02").gameObject;
        extents = part.renderer.bounds.extents;
        position = orthoCam.ScreenToWorldPoint(new Vector3(0f, 0f, 0f));
        position.x += extents.x * 1.3f;
        position.y += extents.y * 1.45f;
        position.z = -0.05f;
        part.transform.position = position;
        part = credits.transform.FindChild("down").gameObject.transform.FindChild("gui_menu_alien03").gameObject;
        extents = part.renderer.bounds.extents;
        position = orthoCam.ScreenToWorldPoint(new Vector3(0f, 0f, 0f));
        position.x += extents.x * 2.52f;
        position.y += extents.y * 1.25f;
        position.z = -0.15f;
        part.transform.position = position;
        part = credits.transform.FindChild("top").gameObject.transform.FindChild("close_credits").gameObject;
        part.name = "confirm";
        part.transform.localScale = Vector3.one * 1.45f;
        // Placing the button by its own extents puts its top-left corner on the screen's top-left
        // corner, at z -1.
        part.transform.position = InfoManager.GetInstance().GetOrthoCam().ScreenToWorldPoint(Vector3.up * Screen.height) + new Vector3(part.renderer.bounds.extents.x, -part.renderer.bounds.extents.y, -1f);
        credits.transform.FindChild("top").gameObject.transform.FindChild("gui_bar_episodename").gameObject.active = false;
        part = credits.transform.FindChild("privacy").gameObject;
        position = orthoCam.ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.75f, 0f, 0f));
        position.y += part.renderer.bounds.extents.y;
        part.transform.position = position;
        GameObject privacyLabel = TextManager.GetInstance().GetWord(TextsFile.GetText(StringConst.STR_KEY.STR_POLICIES_SHORT), TextManager.TextSkin.F_Blue, TextManager.Align.ALeft, null, 1f);
        privacyLabel.transform.parent = part.transform;
        TextManager.GetInstance().Wrapper(privacyLabel, part.transform.renderer.bounds.extents.x * 0.85f, TextManager.Align.ACenter, 1.25f);
        // Labels are sized by wrapped row count: one row gives scale 0.18 raised 0.01, two rows
        // 0.18 raised 0.025, more than two 0.16 raised 0.04. The same rule follows for the terms
        // label.
        if (privacyLabel.GetComponent<Boundary>().GetTextData().m_Rows == 1)
        {
            privacyLabel.transform.localPosition = Vector3.zero + Vector3.up * 0.01f;
            privacyLabel.transform.localScale = Vector3.one * 0.18f;
        }
        else if (privacyLabel.GetComponent<Boundary>().GetTextData().m_Rows > 2)
        {
            privacyLabel.transform.localPosition = Vector3.zero + Vector3.up * 0.04f;
            privacyLabel.transform.localScale = Vector3.one * 0.16f;
        }
        else
        {
            privacyLabel.transform.localPosition = Vector3.zero + Vector3.up * 0.025f;
            privacyLabel.transform.localScale = Vector3.one * 0.18f;
        }
        part = credits.transform.FindChild("term").gameObject;
        position = orthoCam.ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.25f, 0f, 0f));
        position.y += part.renderer.bounds.extents.y;
        part.transform.position = position;
        GameObject termsLabel = TextManager.GetInstance().GetWord(TextsFile.GetText(StringConst.STR_KEY.STR_TERMS_SHORT), TextManager.TextSkin.F_Blue, TextManager.Align.ALeft, null, 1f);
        termsLabel.transform.parent = part.transform;
        TextManager.GetInstance().Wrapper(termsLabel, part.transform.renderer.bounds.extents.x * 0.85f, TextManager.Align.ACenter, 1.25f);
        if (termsLabel.GetComponent<Boundary>().GetTextData().m_Rows == 1)
        {
            termsLabel.transform.localPosition = Vector3.zero + Vector3.up * 0.01f;
            termsLabel.transform.localScale = Vector3.one * 0.18f;
        }
        else if (termsLabel.GetComponent<Boundary>().GetTextData().m_Rows > 2)
        {
            termsLabel.transform.localPosition = Vector3.zero + Vector3.up * 0.04f;
            termsLabel.transform.localScale = Vector3.one * 0.16f;
        }
        else
        {
            termsLabel.transform.localPosition = Vector3.zero + Vector3.up * 0.025f;
            termsLabel.transform.localScale = Vector3.one * 0.18f;
        }
        // The credits are built as one string. The "a" and "b" added after the second credits text
        // and the customer-support text act as markers, letting the loop below find those rows
        // among the text object's children.
        string str = TextsFile.GetText(StringConst.STR_KEY.STR_CREDITS_01);
        str = str + "||" + TextsFile.GetText(StringConst.STR_KEY.STR_APP_NAME_LE);
        str = str + "|" + TextsFile.GetText(StringConst.STR_KEY.STR_VERSION);
        str += " " + InfoManager.APP_VERSION;
        str = str + "||" + TextsFile.GetText(StringConst.STR_KEY.STR_CREDITS_02);
        str = str + "|a||" + TextsFile.GetText(StringConst.STR_KEY.CUSTOMER_SUPPORT);
        str += "|b||";
        str = str + TextsFile.GetText(StringConst.STR_KEY.UNITY_TEXT_ONE) + "|";
        str += TextsFile.GetText(StringConst.STR_KEY.UNITY_TEXT_TWO);
        int visitUsRow = 0;
        int customerSupportRow = 0;
        float textScale = 1.4f;
        GameObject creditsText = TextManager.GetInstance().GetWord(str, TextManager.TextSkin.F_White, TextManager.Align.ACenter, null, 1f);
        creditsText.transform.parent = credits.transform;
        creditsText.transform.localScale = Vector3.one * textScale;
        creditsText.transform.position = orthoCam.ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.5f, InfoManager.GetInstance().GetScreenHeight() * 0.8f, 0f));
        // Finds the children whose names end in "a" and "b", keeping the last match of each. If no
        // child matches, the index stays 0 and the first child is the one replaced.
        for (int i = 0; i < creditsText.transform.childCount; i++)
        {
            visitUsRow = ((!creditsText.transform.GetChild(i).name.EndsWith("a")) ? visitUsRow : i);
            customerSupportRow = ((!creditsText.transform.GetChild(i).name.EndsWith("b")) ? customerSupportRow : i);
        }
        GameObject visitUs = TextManager.GetInstance().GetWord(TextsFile.GetText(StringConst.STR_KEY.VISIT_US_LINK), TextManager.TextSkin.F_Normal, TextManager.Align.ACenter, null, 1f);
        visitUs.transform.parent = credits.transform;
        visitUs.transform.localScale = Vector3.one * textScale;
        // The link label takes the marked row's position and that row is hidden, so the link
        // appears in its place. The box collider on the GUI layer, together with the name below,
        // routes taps to the matching TouchHandling branch.
        visitUs.transform.position = creditsText.transform.GetChild(visitUsRow).transform.position;
        creditsText.transform.GetChild(visitUsRow).gameObject.active = false;
        visitUs.gameObject.AddComponent<BoxCollider>();
        visitUs.gameObject.GetComponent<BoxCollider>().size = new Vector3(3.7f, 0.25f, 0.1f);
        visitUs.layer = LayerMask.NameToLayer("GUI");
        visitUs.name = "CyteraVisitUs";
        GameObject customerSupport = TextManager.GetInstance().GetWord(TextsFile.GetText(StringConst.STR_KEY.CUSTOMER_SUPPORT_LINK), TextManager.TextSkin.F_Normal, TextManager.Align.ACenter, null, 1f);
        customerSupport.transform.parent = credits.transform;
        customerSupport.transform.localScale = Vector3.one * textScale;
        customerSupport.transform.position = creditsText.transform.GetChild(customerSupportRow).transform.position;
        creditsText.transform.GetChild(customerSupportRow).gameObject.active = false;
        customerSupport.gameObject.AddComponent<BoxCollider>();
        customerSupport.gameObject.GetComponent<BoxCollider>().size = new Vector3(6.2f, 0.25f, 0.1f);
        customerSupport.layer = LayerMask.NameToLayer("GUI");
        customerSupport.name = "CustomerSupport";
        return credits;
    }

    /// <summary>
    /// Re-pins screen-edge parts of the open window after a resolution change. For options and
    /// more-levels this is the close button at the top-left corner. For credits it is the close
    /// button under "top" plus the bottom terms and privacy buttons. The flag it sets makes
    /// DismissCurrentPopup run the InfoManager update later. Other windows only log.
    /// </summary>
    public void UpdateGuiPos()
    {
        this.m_WasThereAnyResolutionChange = true;
        switch (this.m_CurrentWindow)
        {
            case PopupManager.PopupWindow.MENU_OPTIONS:
            case PopupManager.PopupWindow.MORE_LEVELS_SCREEN:
                {
                    Transform confirm = this.m_PopupWindow.transform.Find("confirm");
                    if (confirm)
                    {
                        // The corner placement is the same as in CreateCreditsAndPrivacy, but at z
                        // -2 here instead of -1.
                        confirm.position = InfoManager.GetInstance().GetOrthoCam().ScreenToWorldPoint(Vector3.up * InfoManager.GetInstance().GetScreenHeight()) + new Vector3(confirm.renderer.bounds.extents.x, -confirm.renderer.bounds.extents.y, -2f);
                    }
                    break;
                }
            case PopupManager.PopupWindow.CREDITS_AND_PRIVACY:
                {
                    Transform confirm = this.m_PopupWindow.transform.FindChild("top").transform.Find("confirm");
                    if (confirm)
                    {
                        confirm.position = InfoManager.GetInstance().GetOrthoCam().ScreenToWorldPoint(Vector3.up * InfoManager.GetInstance().GetScreenHeight()) + new Vector3(confirm.renderer.bounds.extents.x, -confirm.renderer.bounds.extents.y, -1f);
                    }
                    Transform privacy = this.m_PopupWindow.transform.Find("privacy");
                    if (privacy)
                    {
                        Vector3 position = InfoManager.GetInstance().GetOrthoCam().ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.75f, 0f, 0f));
                        position.y += privacy.renderer.bounds.extents.y;
                        privacy.position = position;
                    }
                    Transform term = this.m_PopupWindow.transform.Find("term");
                    if (term)
                    {
                        Vector3 position = InfoManager.GetInstance().GetOrthoCam().ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.25f, 0f, 0f));
                        position.y += term.renderer.bounds.extents.y;
                        term.position = position;
                    }
                    break;
                }
            default:
                Debug.Log(" popup manager windwo = " + this.m_CurrentWindow + "; at" + Time.time);
                break;
        }
    }

    /// <summary>
    /// When true, both window-creation methods return at once, even for queued requests as they are
    /// replayed.
    /// </summary>
    private static bool m_DisablePopup;

    private static PopupManager m_Singleton;

    private static GameObject m_GameObject;

    private bool m_Initialized;

    /// <summary>
    /// The root GameObject of whatever is on screen. It is null once DestroyPopup has run, and
    /// TouchHandling tests it to decide whether a hit belongs to a popup.
    /// </summary>
    private GameObject m_PopupWindow;

    /// <summary>
    /// The window that DismissCurrentPopup rebuilds after an exit press. Each non-queued
    /// CreateWindow call past its early returns overwrites it.
    /// </summary>
    private PopupManager.PopupWindow m_BackupButton = PopupManager.PopupWindow.NO_WINDOW;

    /// <summary>
    /// The touch environment that was active before the first popup in a chain. It is restored on
    /// final dismissal.
    /// </summary>
    private TouchManager.Environment m_SavedTouchEnviroment;

    /// <summary>
    /// Set by the link and coming-soon handlers just before they open EXIT_APP_TO_WEB, and read
    /// when that prompt is confirmed.
    /// </summary>
    private Main.WEB m_GoToWebPage;

    /// <summary>
    /// The language index kept in the range 0 to 6 by ShiftLanguage, and loaded from saved options
    /// when the options window opens.
    /// </summary>
    private int m_LangId = 0;

    private int m_OriginalLangId;

    private bool m_WasThereAnyResolutionChange;

    /// <summary>
    /// These mirror the MUSIC and SOUNDS options while the options window is open; TouchHandling
    /// flips them and saves.
    /// </summary>
    private bool m_MusicOn = true;

    private bool m_SfxOn = true;

    private List<PopupManager.DelayedPopups> m_PopupList;
}
