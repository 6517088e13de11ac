/*
 * Shows one action button at a time, chosen among the options whose flag is on, with Previous and
 * Next arrows to cycle through them. Flags change through the Switch methods, and each one calls
 * AfterSwitch only when the value actually changes. The index constants follow the order of the
 * buttons and actives lists. CheckButtons hides any visible button whose flag is off; if none is
 * left visible while some are enabled, it shows the first enabled one through Set.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsCarrousel : MonoBehaviour
{
    public Button Previous;
    public Button Next;
    public Button Install;
    public Button Update;
    public Button Repair;
    public Button Uninstall;
    public Button Cancel;

    private Text InstallT, UpdateT, RepairT, UninstallT, CancelT;

    /// <summary>
    /// The flags say which options are offered; their order matches the index constants.
    /// </summary>
    public bool install, update, repair, uninstall, cancel;

    public static int INSTALL = 0;
    public static int UPDATE = 1;
    public static int REPAIR = 2;
    public static int UNINSTALL = 3;
    public static int CANCEL = 4;

    public int curIndex;

    /// <summary>
    /// A new list is built on each read, in the order Install, Update, Repair, Uninstall, Cancel,
    /// so the constants index it directly.
    /// </summary>
    private System.Collections.Generic.List<Button> buttons
    {
        get
        {
            return new System.Collections.Generic.List<Button>(new Button[] { Install, Update, Repair, Uninstall, Cancel });
        }
    }

    /// <summary>
    /// A fresh copy of the flags is built on each read, so writing into it never changes the
    /// fields.
    /// </summary>
    private System.Collections.Generic.List<bool> actives
    {
        get
        {
            return new System.Collections.Generic.List<bool>(new bool[] { install, update, repair, uninstall, cancel });
        }
    }

    private int activeButtons
    {
        get
        {
            int count = 0;
            foreach (bool item in actives)
            {
                if (item)
                {
                    count++;
                }
            }
            return count;
        }
    }

    /// <summary>
    /// Every option and both arrows start hidden until a Switch call turns an option on.
    /// </summary>
    void Awake()
    {
        InstallT = Install.GetComponentInChildren<Text>();
        UpdateT = Update.GetComponentInChildren<Text>();
        RepairT = Repair.GetComponentInChildren<Text>();
        UninstallT = Uninstall.GetComponentInChildren<Text>();
        CancelT = Cancel.GetComponentInChildren<Text>();

        foreach (var item in buttons)
        {
            item.gameObject.SetActive(false);
        }

        Previous.gameObject.SetActive(false);
        Next.gameObject.SetActive(false);
    }

    public void UpdateTranslations()
    {
        InstallT.text = Localization.getPatchkit("install");
        UpdateT.text = Localization.getPatchkit("update");
        RepairT.text = Localization.getPatchkit("repair");
        UninstallT.text = Localization.getPatchkit("uninstall");
        CancelT.text = Localization.getPatchkit("cancel");
    }

    public void SwitchInstall(bool b)
    {
        if (install == b) { return; }
        install = b;

        AfterSwitch(INSTALL, b);
    }

    public void SwitchUpdate(bool b)
    {
        if (update == b) { return; }
        update = b;

        AfterSwitch(UPDATE, b);
    }

    public void SwitchRepair(bool b)
    {
        if (repair == b) { return; }
        repair = b;

        AfterSwitch(REPAIR, b);
    }

    public void SwitchUninstall(bool b)
    {
        if (uninstall == b) { return; }
        uninstall = b;

        AfterSwitch(UNINSTALL, b);
    }

    public void SwitchCancel(bool b)
    {
        if (cancel == b) { return; }
        cancel = b;

        AfterSwitch(CANCEL, b);
    }

    /// <summary>
    /// The arrows appear only when more than one option is on. When the first option is switched
    /// on, curIndex jumps to it; ShowPrev and ShowNext then both wrap around to that only enabled
    /// index and leave it visible. When an option is switched off and others remain, ShowNext moves
    /// forward to the next enabled one.
    /// </summary>
    public void AfterSwitch(int index, bool switchedOn)
    {
        Previous.gameObject.SetActive(activeButtons > 1);
        Next.gameObject.SetActive(activeButtons > 1);

        if (switchedOn && activeButtons == 1)
        {
            curIndex = index;
            ShowPrev();
            ShowNext();
        }

        if (!switchedOn && activeButtons != 0)
        {
            ShowNext();
        }

        CheckButtons();
    }

    /// <summary>
    /// The method hides the current button and walks backward, wrapping at zero, to the nearest
    /// enabled option, stopping if it comes back to the start. For example, from 0 with only update
    /// and cancel on, the walk goes 0→4 and shows Cancel.
    /// </summary>
    public void ShowPrev()
    {
        buttons[curIndex].gameObject.SetActive(false);
        if (activeButtons <= 0) { return; }

        int startIndex = curIndex;

        curIndex--;
        if (curIndex < 0)
        {
            curIndex = buttons.Count - 1;
        }

        while (!actives[curIndex] && curIndex != startIndex)
        {
            curIndex--;
            if (curIndex < 0)
            {
                curIndex = buttons.Count - 1;
            }
        }
        buttons[curIndex].gameObject.SetActive(true);
        CheckButtons();
    }

    /// <summary>
    /// This mirrors ShowPrev going forward, wrapping from the last index to 0; from 4 with install
    /// on, the walk goes 4→0.
    /// </summary>
    public void ShowNext()
    {
        buttons[curIndex].gameObject.SetActive(false);
        if (activeButtons <= 0) { return; }

        int startIndex = curIndex;

        curIndex++;
        if (curIndex == buttons.Count)
        {
            curIndex = 0;
        }

        while (!actives[curIndex] && curIndex != startIndex)
        {
            curIndex++;
            if (curIndex == buttons.Count)
            {
                curIndex = 0;
            }
        }
        buttons[curIndex].gameObject.SetActive(true);
        CheckButtons();
    }

    public void Set(int index, bool force = false)
    {
        buttons[curIndex].gameObject.SetActive(false);
        // Without force, nothing is shown while no option is enabled; with force, the target's
        // flag is switched on below so that it can be shown.
        if (activeButtons <= 0 && !force) { return; }
        curIndex = Mathf.Clamp(index, 0, buttons.Count);

        if (force)
        {
            // actives is only a copy, so the option's own field is switched on.
            install |= curIndex == INSTALL;
            update |= curIndex == UPDATE;
            repair |= curIndex == REPAIR;
            uninstall |= curIndex == UNINSTALL;
            cancel |= curIndex == CANCEL;
        }

        if (actives[curIndex])
        {
            buttons[curIndex].gameObject.SetActive(true);
        }
        CheckButtons();
    }

    /// <summary>
    /// This is reached again from Set, which by then has made the chosen option visible, so the
    /// second pass finds anyActive true and stops.
    /// </summary>
    public void CheckButtons()
    {
        int numButton = 0;
        bool anyActive = false;
        foreach (var item in buttons)
        {
            if (item.gameObject.activeSelf && !actives[numButton])
            {
                item.gameObject.SetActive(false);
            }
            else if (item.gameObject.activeSelf)
            {
                anyActive = true;
            }
            numButton++;
        }

        Previous.gameObject.SetActive(activeButtons > 1);
        Next.gameObject.SetActive(activeButtons > 1);

        if (!anyActive && activeButtons > 0)
        {
            int i = 0;
            foreach (var item in actives)
            {
                if (item) { Set(i, false); break; }
                i++;
            }
        }
    }
}
