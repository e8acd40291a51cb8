/*
 * Runs a timed, step-by-step training or exam flow. StartOperation resets the timers and per-step
 * scores, then StartNextStepEvent launches the StartNextStep coroutine for stepIndex. That
 * coroutine plays the step's visualization action, highlights the expected icon and waits for a
 * correct IsClickRight call, or, on step fmIndex, for the click chain OnFMClick1, OnFMClick2,
 * OnFMClick3. Each finished step stores a score, reports it in InKind mode, advances stepIndex and
 * chains the next step. startTime gates the Update display and whether a step can start or finish,
 * and EndOperation stops the tasks and coroutine and resets the valve objects.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using Microsoft.MixedReality.Toolkit.UI;
using QFramework;
using VallezaFramework;
using Visualization;
using PointerUtils = Microsoft.MixedReality.Toolkit.Input.PointerUtils;

/// <summary>
/// 步骤控制组件，用于控制步骤以及考试开始结束
/// </summary>
public class StepControllerSceneComponent : SceneComponent
{
    /// <summary>
    /// 当前模拟教学要完成的icon触发Id列表
    /// </summary>
    [SerializeField] public List<IconDesctription> iconDescriptionList = new List<IconDesctription>();
    /// <summary>
    /// Registered with VisualizationExtensionManager; its actions are looked up by step number as a
    /// string, and action "-1" is started by EndOperation.
    /// </summary>
    public VisualizationGraph graph;

    /// <summary>
    /// Index of the current step into both iconDescriptionList and scoreList; StartOperation resets
    /// it to 0 and StartNextStep increments it after each completed step.
    /// </summary>
    public int stepIndex;

    /// <summary>
    /// Clicks made during the current step, counted by IsClickRight and reset once the step's icon
    /// is about to be highlighted; the step loses one point per click beyond the first.
    /// </summary>
    private int clickCount;

    //计时器时间
    public int clickTime;
    /// <summary>
    /// Countdown value formatted by TimeTrans; StartOperation sets 1800, which reads as 30:00, and
    /// the timer task callback decrements it.
    /// </summary>
    private int time;
    /// <summary>
    /// Counted up by the InKind-only task; once it passes 1800 the hint text shows the end message
    /// and startTime is cleared.
    /// </summary>
    private int testTime;
    /// <summary>
    /// Gates clickTime counting, the Update display, and both starting and completing a step;
    /// cleared by StopTask, EndComponent and the exam-time limit.
    /// </summary>
    private bool startTime;
    /// <summary>
    /// Result of the latest IsClickRight call; the coroutine's second wait releases on it, and it
    /// is reset to false at the end of each step.
    /// </summary>
    private bool isClickRight;
    private Coroutine startNextStep;
    public List<float> scoreList = new List<float>();

    /// <summary>
    /// Set only by OnFMClick3; on step fmIndex the coroutine waits on this flag instead of
    /// isClickRight.
    /// </summary>
    private bool isFMClick = false;
    public int fmIndex = 9;
    /// <summary>
    /// Action of the step in progress, kept so EndOperation can pause it.
    /// </summary>
    private IAction action;
    /// <summary>
    /// 组件初始化，会在场景初始化时调用
    /// </summary>
    public override void StartComponent()
    {
        if (graph)
        {
            VisualizationExtensionManager.Instance.RegisterAction(graph);
        }
    }

    /// <summary>
    /// 组件禁用，会在当前组件所属场景卸载或退出的时候调用
    /// </summary>
    public override void EndComponent()
    {
        startTime = false;
        VisualizationExtensionManager.Instance.Clear();
    }

    /// <summary>
    /// 开始操作，开始整个训练流程
    /// </summary>
    [AddListenerEvent]
    private void StartOperation()
    {
        if (graph)
        {
            VisualizationExtensionManager.Instance.RegisterAction(graph);
        }
        // startTime must be set before StartNextStepEvent below, which only starts the coroutine
        // while it is true.
        startTime = true;
        time = 1800;
        //计时器
        AddTask("计时器", 1, 0, null, null, () =>
        {
            if (startTime)
            {
                clickTime++;
            }
            time--;
        });

        // One zero entry per step, so scoreList[stepIndex] exists for every step index.
        scoreList.Clear();
        for (int i = 0; i < iconDescriptionList.Count; i++)
        {
            scoreList.Add(0);
        }
        stepIndex = 0;
        StartNextStepEvent();

        // Only InKind mode gets the exam-time limit; EndOperation deletes that task by the same
        // name.
        if (ListenerFrameComponent.Instance.modelSelect.GetOperationModel() == OperationModel.InKind)
        {
            testTime = 0;
            AddTask("考试时间", 1, 0, null, null, () =>
            {
                testTime++;
                if (testTime > 1800)
                {
                    EntityFrameComponent.Instance.GetEntity<Text>("HintText").text = "考试时间结束";
                    EntityFrameComponent.Instance.GetEntity<Text>("HintText").color = Color.red;
                    startTime = false;
                }
            });
        }

        // Reparent the three valve parts under FMParent at fixed local positions, and clear
        // isFMClick so the valve step can run again.
        GetEntity<Transform>("fanbz_kgh").SetParent(GetEntity<Transform>("FMParent"));
        GetEntity<Transform>("famen1").SetParent(GetEntity<Transform>("FMParent"));
        GetEntity<Transform>("famen2").SetParent(GetEntity<Transform>("FMParent"));
        GetEntity<Transform>("fanbz_kgh").localPosition = new Vector3(-3.515926f, 0.2041f, -0.2854004f);
        GetEntity<Transform>("famen1").localPosition = new Vector3(-3.247226f, 0.09570003f, -0.343399f);
        GetEntity<Transform>("famen2").localPosition = new Vector3(-3.247226f, 0.395f, -0.09860039f);
        isFMClick = false;
    }

    /// <summary>
    /// 结束训练
    /// </summary>
    [AddListenerEvent]
    private void EndOperation()
    {
        // StopTask clears startTime and removes the countdown task before the step coroutine is
        // stopped.
        StopTask();
        if (action != null)
            action.Paused = true;
        if (startNextStep != null)
        {
            StopCoroutine(startNextStep);
        }
        VisualizationExtensionManager.Instance.GetAndStart("-1");
        VisualizationExtensionManager.Instance.Clear();
        DeleteTask("考试时间");
        // Turns off the valve targets and detaches their handlers, cancels a pending OnFMClick2
        // task, and snaps both valve stems back to their starting local Y with zero-duration
        // tweens.
        ComponentDisable("fangbz_peij_3", false, OnFMClick1);
        ComponentDisable("zf73_sl-2", false, OnFMClick2);
        ComponentDisable("zf73_sl-1", false, OnFMClick3);
        DeleteTask("OnFMClick2");
        GetEntity<Transform>("fm_zf_zz1-2").DOLocalMoveY(0.1296666f, 0);
        GetEntity<Transform>("fm_zf_zz1-1").DOLocalMoveY(0.1296666f, 0);
        DisplayEntity(false, "RedLight");
    }

    /// <summary>
    /// 暂停考试
    /// </summary>
    [AddListenerEvent]
    private void StopTask()
    {
        startTime = false;
        DeleteTask("计时器");
    }

    /// <summary>
    /// 考试计时
    /// </summary>
    void Update()
    {
        if (startTime)
        {
            // Every mode except Offline shows the countdown; Offline shows the running score with
            // one decimal, such as 37.5.
            if (ListenerFrameComponent.Instance.modelSelect.GetOperationModel() != OperationModel.Offline)
            {
                ListenerFrameComponent.Instance.intercom.ShowTimeOrScore("倒计时：" + TimeTrans());
                ListenerFrameComponent.Instance.report.SetEndText("倒计时：" + TimeTrans());
            }
            else
            {
                ListenerFrameComponent.Instance.intercom.ShowTimeOrScore("当前分数：" + GetTotalScore().ToString("f1"));
                ListenerFrameComponent.Instance.report.SetEndText("当前分数：" + GetTotalScore().ToString("f1"));
            }
        }
    }

    /// <summary>
    /// 开始进行下一步操作
    /// </summary>
    [AddListenerEvent]
    void StartNextStepEvent()
    {
        // Stopping any running coroutine first keeps only one step waiting at a time.
        if (startNextStep != null)
        {
            StopCoroutine(startNextStep);
        }
        // Past the last step, or while startTime is false, nothing starts, which ends the chain.
        if (stepIndex < iconDescriptionList.Count)
        {
            if (startTime)
                startNextStep = StartCoroutine(StartNextStep());
        }
    }

    /// <summary>
    /// 开始考试
    /// </summary>
    /// <returns></returns>
    IEnumerator StartNextStep()
    {
        // Step actions are keyed by the step number as a string, so step 0 plays action "0"; the
        // wait below needs GetAction to return an action.
        action = VisualizationExtensionManager.Instance.GetAction(stepIndex.ToString());
        VisualizationExtensionManager.Instance.GetAndStart(stepIndex.ToString());
        yield return new WaitUntil(() =>
        {
            return action.Status == ActionStatus.Finished;
        });

        //开始步骤，显示高亮的iconMenu列表
        clickCount = 0;
        // An iconIndex of 0 or less highlights nothing; otherwise the entity named by that number
        // is highlighted.
        if (iconDescriptionList[stepIndex].iconIndex > 0)
        {
            ListenerFrameComponent.Instance.iconMenuControllerComponent.SetHighLightTask(GetEntity<Transform>(iconDescriptionList[stepIndex].iconIndex.ToString()).gameObject);
        }

        // On the valve step the first valve target is enabled, which starts the OnFMClick1 chain.
        if (stepIndex == fmIndex && !isFMClick)
        {
            isFMClick = false;
            ComponentDisable("fangbz_peij_3", true, OnFMClick1);
        }

        // Ordinary steps finish on a correct click and the valve step on isFMClick; both also need
        // startTime, so a paused or timed-out run stays here.
        yield return new WaitUntil(() =>
        {
            return (stepIndex != fmIndex && isClickRight && startTime) || (stepIndex == fmIndex && isFMClick && startTime);
        });

        //关闭高亮显示
        ListenerFrameComponent.Instance.iconMenuControllerComponent.StopHighLightTask();

        //保存评分
        scoreList[stepIndex] = 100f / iconDescriptionList.Count - (clickCount - 1) >= 0 ? 100f / iconDescriptionList.Count - (clickCount - 1) : 0;
        // The stored score is 100 divided by the step count, minus one per extra click, floored at
        // 0: with 10 steps, 3 clicks give 10 - 2 = 8 and 12 clicks give 0. In InKind mode it is
        // reported with the 1-based step number and the running total.
        if (ListenerFrameComponent.Instance.modelSelect.GetOperationModel() == OperationModel.InKind)
        {
            ListenerFrameComponent.Instance.cloudPlatformSceneComponent.ExpStep((stepIndex + 1).ToString(), scoreList[stepIndex].ToString(), iconDescriptionList[stepIndex].description,GetTotalScore().ToString());
        }

        //结束步骤，赋初值
        isClickRight = false;
        // After the last step stepIndex equals the count, and StartNextStepEvent's own check then
        // stops the chain.
        stepIndex++;

        if (stepIndex <= iconDescriptionList.Count)
        {
            StartNextStepEvent();
        }
    }


    /// <summary>
    /// 点击icon，判断是否正确
    /// </summary>
    /// <param name="clickIndex"></param>
    /// <returns></returns>
    [AddListenerEvent]
    bool IsClickRight(int clickIndex)
    {
        // Every click, right or wrong, resets clickTime and adds to the current step's penalty;
        // stepIndex must be inside iconDescriptionList.
        clickTime = 0;
        clickCount++;
        return isClickRight = clickIndex == iconDescriptionList[stepIndex].iconIndex;
    }
    /// <summary>
    /// 获取总分
    /// </summary>
    /// <returns></returns>
    [AddListenerEvent]
    float GetTotalScore()
    {
        // Sums every step score; steps not yet done still hold 0.
        float totalScore = 0;
        foreach (var score in scoreList)
        {
            totalScore += score;
        }
        //分数满了却除不尽导致99.9或其他，大于99 当作100
        if (totalScore >= 99f)
        {
            totalScore = 100;
        }
        return totalScore;
    }
    string TimeTrans()
    {
        int minute = 0;
        int second = 0;
        // For example, 125 gives minute 2 and second 5, shown as "02:05".
        minute = time / 60;
        second = time % 60;
        return minute.ToString("D2") + ':' + second.ToString("D2");
    }

    /// <summary>
    /// First valve click: disables this target, swaps the green light for the red one and enables
    /// the second valve target.
    /// </summary>
    private void OnFMClick1()
    {
        ComponentDisable("fangbz_peij_3", false, OnFMClick1);
        DisplayEntity(false, "GreenLight");
        DisplayEntity(true, "RedLight");
        ComponentDisable("zf73_sl-2", true, OnFMClick2);
    }
    /// <summary>
    /// Second click spins zf73_sl-2 and lowers its stem over 1.5 seconds; the named task enables
    /// the third target, and EndOperation deletes it by that name if it is still pending.
    /// </summary>
    private void OnFMClick2()
    {
        ComponentDisable("zf73_sl-2", false, OnFMClick2);
        (GetEntity<Transform>("zf73_sl-2")).DOLocalRotate(new Vector3(0, 360, 0), 1.5f, RotateMode.FastBeyond360);
        GetEntity<Transform>("fm_zf_zz1-2").DOLocalMoveY(0.032f, 1.5f);
        AddTask("OnFMClick2", 1.5f, 1, null, null, () =>
        {
            DisplayEntity(false, "tx1-1");
            ComponentDisable("zf73_sl-1", true, OnFMClick3);
        });
    }
    private void OnFMClick3()
    {
        ComponentDisable("zf73_sl-1", false, OnFMClick3);
        // clickCount of 1 gives the valve step the full per-step score whatever was clicked
        // earlier; isFMClick then lets the coroutine finish the step.
        clickCount = 1;
        isFMClick = true;
        (GetEntity<Transform>("zf73_sl-1")).DOLocalRotate(new Vector3(0, 360, 0), 1.5f, RotateMode.FastBeyond360);
        GetEntity<Transform>("fm_zf_zz1-1").DOLocalMoveY(0.032f, 1.5f);
    }
    void ComponentDisable(string objName, bool enable, UnityAction action)
    {
        // Outline, interaction, bounds and collider are toggled together, and the handler is added
        // to or removed from both click and touch start. The cast requires the Interactable's
        // first event receiver to be an InteractableOnTouchReceiver.
        GetEntity<MeshOutline>(objName).enabled = enable;
        GetEntity<Interactable>(objName).enabled = enable;
        GetEntity<BoundingBox>(objName).enabled = enable;
        GetEntity<BoxCollider>(objName).enabled = enable;
        if (enable)
        {
            GetEntity<Interactable>(objName).OnClick.AddListener(action);
            ((InteractableOnTouchReceiver)GetEntity<Interactable>(objName).InteractableEvents[0].Receiver).OnTouchStart.AddListener(action);
        }
        else
        {
            GetEntity<Interactable>(objName).OnClick.RemoveListener(action);
            ((InteractableOnTouchReceiver)GetEntity<Interactable>(objName).InteractableEvents[0].Receiver).OnTouchStart.RemoveListener(action);
        }
    }
    [Serializable]
    public class IconDesctription
    {
        /// <summary>
        /// Expected icon for the step, also used as the name of the entity to highlight; 0 or less
        /// means no highlight.
        /// </summary>
        public int iconIndex;
        public string description;
    }
}
