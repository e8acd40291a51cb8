/*
 * Confirmation window for submitting the final score. InitView binds the Sure and Cancel buttons
 * by name, Init subscribes focus, press and release handlers from each Interactable's receivers
 * and from its pressable button, and OnViewHide removes the same handlers. Focus swaps a button's
 * selected and unselected images, and press plays a sound. The first valid release either submits
 * the result of GetTotalScore to the cloud platform (Sure) or just closes (Cancel), hiding the
 * window 245 ms later.
 */
using Cysharp.Threading.Tasks;
using VallezaFramework;
using Microsoft.MixedReality.Toolkit.UI;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 查看评分界面
/// </summary>
[RequireComponent(typeof(BaseWindowGenerateScripts))]
public class SubmitScore : BaseWindow
{
    private GameObject _sure;
    private Interactable _sureInteractable;
    private PressableButtonHoloLens2 _surePressableButtonHoloLens2;
    private Image _sureNoSelect;
    private Image _sureSelect;

    private GameObject _cancel;
    private Interactable _cancelInteractable;
    private PressableButtonHoloLens2 _cancelPressableButtonHoloLens2;
    private Image _cancelNoSelect;
    private Image _cancelSelect;
    /// <summary>
    /// Shared by both buttons: once either release acts, later releases of both are ignored until
    /// Init resets it.
    /// </summary>
    private bool _released;
    /// <summary>
    /// Uses the fields bound in InitView, and casts event 0 to a focus receiver and event 1 to a
    /// press receiver, so each button's Interactable must list its events in that order.
    /// </summary>
    public override void Init()
    {
       _released = false;
       ((InteractableOnFocusReceiver)_sureInteractable.InteractableEvents[0].Receiver).OnFocusOn.AddListener(OnSureEnter);
       ((InteractableOnFocusReceiver)_sureInteractable.InteractableEvents[0].Receiver).OnFocusOff.AddListener(OnSureExit);
       ((InteractableOnPressReceiver)_sureInteractable.InteractableEvents[1].Receiver).OnPress.AddListener(OnSurePressed);
       ((InteractableOnPressReceiver)_sureInteractable.InteractableEvents[1].Receiver).OnRelease.AddListener(OnSureRelease);
       // Press and release come from both the Interactable receiver and the pressable button, so
       // handlers may run twice for one press; _released lets a release act once.
       _surePressableButtonHoloLens2.ButtonPressed.AddListener(OnSurePressed);
       _surePressableButtonHoloLens2.ButtonReleased.AddListener(OnSureRelease);

       ((InteractableOnFocusReceiver)_cancelInteractable.InteractableEvents[0].Receiver).OnFocusOn.AddListener(OnCancelEnter);
       ((InteractableOnFocusReceiver)_cancelInteractable.InteractableEvents[0].Receiver).OnFocusOff.AddListener(OnCancelExit);
       ((InteractableOnPressReceiver)_cancelInteractable.InteractableEvents[1].Receiver).OnPress.AddListener(OnCancelPressed);
       ((InteractableOnPressReceiver)_cancelInteractable.InteractableEvents[1].Receiver).OnRelease.AddListener(OnCancelRelease);
       _cancelPressableButtonHoloLens2.ButtonPressed.AddListener(OnCancelPressed);
       _cancelPressableButtonHoloLens2.ButtonReleased.AddListener(OnCancelRelease);
    }

    protected override void InitView()
    {
       // Sure and Cancel each supply three components from one object; the selected and unselected
       // images come from separate objects.
       BindUi(ref _sure, "Sure");
       BindUi(ref _sureInteractable, "Sure");
       BindUi(ref _surePressableButtonHoloLens2, "Sure");
       BindUi(ref _sureNoSelect, "SureNoSelect");
       BindUi(ref _sureSelect, "SureSelect");
       
       BindUi(ref _cancel, "Cancel");
       BindUi(ref _cancelInteractable, "Cancel");
       BindUi(ref _cancelPressableButtonHoloLens2, "Cancel");
       BindUi(ref _cancelNoSelect, "CancelNoSelect");
       BindUi(ref _cancelSelect, "CancelSelect");
    }

    protected override void InitListener()
    {
    }

    //Sure按键获得焦点
    private void OnSureEnter()
    {
        // Focus shows the selected image and hides the unselected one; OnSureExit reverses this.
        DisPlayObj(true, _sureSelect);
        DisPlayObj(false, _sureNoSelect);
    }
    //Sure按键失去焦点
    private void OnSureExit()
    {
        DisPlayObj(false, _sureSelect);
        DisPlayObj(true, _sureNoSelect);
    }
    //按下Sure按键
    private void OnSurePressed()
    {
        // Press only plays a sound; the action itself waits for the release.
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonPressAudio(); // 按钮按下声音反馈
    }
    //单击Sure按键
    private async void OnSureRelease()
    {
        // Returns when a release has already acted, or when the button has neither focus nor
        // touch, so a release away from the button does nothing.
        if (_released || !_sureInteractable.HasFocus && !_surePressableButtonHoloLens2.IsTouching)
            return;
        _released = true;
        OnSubmitScore();
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio(); // 按钮弹起声音反馈
        // The window hides 245 ms after the submission and the release sound.
        await UniTask.Delay(TimeSpan.FromMilliseconds(245));
        HideThisView();
    }
    //提交最终分数
    public void OnSubmitScore()
    {
        // Submits the running total, from the GetTotalScore listener event, under step "0".
        float score = (float)ListenerFrameComponent.Instance.TriggerEvent("GetTotalScore");
        // The value returned by TriggerEvent must be a boxed float or the cast throws; "F" gives
        // two decimals, so 87.5 is sent as "87.50" for both score arguments.
        ListenerFrameComponent.Instance.cloudPlatformSceneComponent.ExpStep("0", score.ToString("F"), "成绩提交", score.ToString("F"));
    }
    //Cancel按键获得焦点
    private void OnCancelEnter()
    {
        DisPlayObj(true, _cancelSelect);
        DisPlayObj(false, _cancelNoSelect);
    }
    //Cancel按键失去焦点
    private void OnCancelExit()
    {
        DisPlayObj(false, _cancelSelect);
        DisPlayObj(true, _cancelNoSelect);
    }
    //单击Cancel按键
    private async void OnCancelRelease()
    {
        // Same guard as Sure and the same shared flag, but nothing is submitted.
        if (_released || !_cancelInteractable.HasFocus && !_cancelPressableButtonHoloLens2.IsTouching)
            return;
        _released = true;
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio(); // 按钮弹起声音反馈
        await UniTask.Delay(TimeSpan.FromMilliseconds(245));
        HideThisView();
    }
    //按下Cancel按键
    private void OnCancelPressed()
    {
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonPressAudio(); // 按钮按下声音反馈
    }

    /// <summary>
    /// Removes every listener that Init added; UnityEvent.AddListener allows duplicates, so without
    /// this a second Init would make each handler fire twice.
    /// </summary>
    public override void OnViewHide()
    {
        base.OnViewHide();
        ((InteractableOnFocusReceiver)_sureInteractable.InteractableEvents[0].Receiver).OnFocusOn.RemoveListener(OnSureEnter);
        ((InteractableOnFocusReceiver)_sureInteractable.InteractableEvents[0].Receiver).OnFocusOff.RemoveListener(OnSureExit);
        ((InteractableOnPressReceiver)_sureInteractable.InteractableEvents[1].Receiver).OnPress.RemoveListener(OnSurePressed);
        ((InteractableOnPressReceiver)_sureInteractable.InteractableEvents[1].Receiver).OnRelease.RemoveListener(OnSureRelease);
        _surePressableButtonHoloLens2.ButtonPressed.RemoveListener(OnSurePressed);
        _surePressableButtonHoloLens2.ButtonReleased.RemoveListener(OnSureRelease);

        ((InteractableOnFocusReceiver)_cancelInteractable.InteractableEvents[0].Receiver).OnFocusOn.RemoveListener(OnCancelEnter);
        ((InteractableOnFocusReceiver)_cancelInteractable.InteractableEvents[0].Receiver).OnFocusOff.RemoveListener(OnCancelExit);
        ((InteractableOnPressReceiver)_cancelInteractable.InteractableEvents[1].Receiver).OnPress.RemoveListener(OnCancelPressed);
        ((InteractableOnPressReceiver)_cancelInteractable.InteractableEvents[1].Receiver).OnRelease.RemoveListener(OnCancelRelease);
        _cancelPressableButtonHoloLens2.ButtonPressed.RemoveListener(OnCancelPressed);
        _cancelPressableButtonHoloLens2.ButtonReleased.RemoveListener(OnCancelRelease);
    }
}
