/*
 * Shows either the all-reset panel or a formation error panel in one window, chosen by the mode
 * stored before Open. Both modes turn touch handling off while the window is open, and
 * TapCloseButton closes it and turns touch back on.
 */
using UnityEngine;

public class CmpHuntingPartyFormationWindow : CmpUIWindow
{
    private enum WindowMode
    {
        AllReset,
        FormationError
    }

    public GameObject resetWindow_;
    public GameObject errorWindow_;
    private CmpHuntingPartyFormationWindow.WindowMode windowMode_;
    private string errorText_;

    /// <summary>
    /// In FormationError the stored text goes into the error panel's Text label; each mode hides
    /// the other panel.
    /// </summary>
    protected override void OpenSetup()
    {
        base.OpenSetup();
        switch (this.windowMode_)
        {
            case CmpHuntingPartyFormationWindow.WindowMode.AllReset:
                base.SetTitle("全リセット");
                CmpTouchManager.SetTouchable(false);
                this.errorWindow_.SetActive(false);
                this.resetWindow_.SetActive(true);
                break;
            case CmpHuntingPartyFormationWindow.WindowMode.FormationError:
                base.SetTitle("ユニット編成");
                this.errorWindow_.transform.FindChild("Text").GetComponent<UILabel>().text = this.errorText_;
                CmpTouchManager.SetTouchable(false);
                this.resetWindow_.SetActive(false);
                this.errorWindow_.SetActive(true);
                break;
        }
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    public void SetAllResetUnitWindow()
    {
        this.windowMode_ = CmpHuntingPartyFormationWindow.WindowMode.AllReset;
        this.Open();
    }

    /// <summary>
    /// The mode and text are stored before Open is called, and OpenSetup reads them.
    /// </summary>
    public void SetFormationErrorWindow(string _errorText)
    {
        this.windowMode_ = CmpHuntingPartyFormationWindow.WindowMode.FormationError;
        this.errorText_ = _errorText;
        this.Open();
    }

    public void TapCloseButton()
    {
        this.Close();
        CmpTouchManager.SetTouchable(true);
    }
}
