// Example host: does the engine's part. It builds in code the scene that the training scripts look up, runs the
// frame loop and carries out one typed user action a line from standard input.
using System;
using System.Globalization;
using System.Linq;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.UI.BoundsControl;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using UnityEngine.UI;
using VallezaFramework;
using Visualization;

/// <summary>
/// Builds every object in code; scripts and commands reach the ones made through Entity by their
/// names.
/// </summary>
public static class ExampleScene
{
    /// <summary>
    /// Builds the scene, sets up the device tooltips as the training project does when the scene loads, and runs
    /// one frame so that every component starts.
    /// </summary>
    public static void Load(OperationModel mode)
    {
        // Each graph node's action writes its step text here, so "show HintText" tells which node
        // started last.
        var hint = Entity("HintText").AddComponent<Text>();
        var controller = Entity("StepController").AddComponent<StepControllerSceneComponent>();
        controller.graph = new VisualizationGraph();
        // Pairs of icon index and step text; index 0 makes no icon object, while 1 and 2 make
        // outlined objects named "1" and "2".
        var steps = new[] { (1, "选择扳手"), (2, "选择螺丝刀"), (0, "打开阀门") };
        controller.fmIndex = 2;
        for (int i = 0; i < steps.Length; i++)
        {
            var (icon, description) = steps[i];
            controller.iconDescriptionList.Add(new StepControllerSceneComponent.IconDesctription { iconIndex = icon, description = description });
            if (icon > 0)
                Entity(icon.ToString()).AddComponent<MeshOutline>().enabled = false;
            // description is a fresh variable on each pass, so each node keeps its own text; nodes
            // are named by position, "0" to "2".
            controller.graph.nodes.Add(Node(i.ToString(), () => hint.text = description));
        }
        controller.graph.nodes.Add(Node("-1", () => hint.text = "操作结束"));

        foreach (var name in new[] { "FMParent", "fanbz_kgh", "famen1", "famen2", "GreenLight", "tx1-1" })
            Entity(name);
        // Hidden, yet still found by name, because GetEntity also searches inactive objects.
        Entity("RedLight").SetActive(false);
        foreach (var name in new[] { "fm_zf_zz1-1", "fm_zf_zz1-2" })
            Entity(name).transform.localPosition = new Vector3(0, 0.1296666f, 0);
        foreach (var name in new[] { "fangbz_peij_3", "zf73_sl-2", "zf73_sl-1" })
        {
            // All four start disabled; Engine.Step skips disabled behaviours, so the Interactable
            // gets no Start until something enables it.
            var part = Entity(name);
            part.AddComponent<MeshOutline>().enabled = false;
            Button(part, typeof(InteractableOnTouchReceiver)).enabled = false;
            part.AddComponent<BoundingBox>().enabled = false;
            part.AddComponent<BoxCollider>().enabled = false;
        }

        // ListenerFrame is no entity, so commands cannot find it by name. Its Awake sets
        // ListenerFrameComponent.Instance, which must exist before the first Engine.Step, where
        // each SceneComponent's Start registers with it.
        var frame = new GameObject("ListenerFrame");
        var listener = frame.AddComponent<ListenerFrameComponent>();
        listener.modelSelect = frame.AddComponent<ModelSelect>();
        listener.modelSelect.operationModel = mode;
        listener.iconMenuControllerComponent = frame.AddComponent<IconMenuControllerComponent>();
        listener.cloudPlatformSceneComponent = frame.AddComponent<CloudPlatformSceneComponent>();
        // ButtonAudioSceneComponent looks up this AudioSource on its own object each time it
        // plays.
        frame.AddComponent<AudioSource>();
        listener.buttonAudioSceneComponent = frame.AddComponent<ButtonAudioSceneComponent>();
        listener.buttonAudioSceneComponent.pressClip = new AudioClip { name = "press" };
        listener.buttonAudioSceneComponent.unpressClip = new AudioClip { name = "unpress" };
        var intercom = Entity("IntercomText");
        // Intercom and Report write to the Text on their own object.
        intercom.AddComponent<Text>();
        listener.intercom = intercom.AddComponent<Intercom>();
        var report = Entity("ReportText");
        report.AddComponent<Text>();
        listener.report = report.AddComponent<Report>();

        // Starts hidden; BindUi finds its children through BaseWindowGenerateScripts, which
        // searches hidden ones too, such as the Select images.
        var window = Entity("SubmitScore");
        window.SetActive(false);
        window.AddComponent<BaseWindowGenerateScripts>();
        window.AddComponent<SubmitScore>();
        foreach (var name in new[] { "Sure", "Cancel" })
        {
            var button = Entity(name, window);
            Button(button, typeof(InteractableOnFocusReceiver), typeof(InteractableOnPressReceiver));
            button.AddComponent<PressableButtonHoloLens2>();
            Entity(name + "NoSelect", button).AddComponent<Image>();
            // Only NoSelect shows at first; the Select image sits on a hidden object.
            Entity(name + "Select", button).AddComponent<Image>().gameObject.SetActive(false);
        }

        // Inactive and no entity, so its Label and Line children get no Start or Update while they
        // are under it.
        var template = new GameObject("ToolTipTemplate");
        template.SetActive(false);
        var label = Entity("Label", template);
        label.AddComponent<ToolTip>();
        label.AddComponent<MixedRealityLineRenderer>();
        var line = Entity("Line", template);
        line.AddComponent<MixedRealityLineRenderer>();
        line.AddComponent<MeshRenderer>();
        var tips = Entity("ToolTipInit").AddComponent<ToolTipInitComponent>();
        tips.templeToolTip = template;
        tips.boxMaterial = new BoxDisplayConfiguration();
        tips.scaleMaterial = new ScaleHandlesConfiguration();
        tips.rotationMaterial = new RotationHandlesConfiguration();
        tips.linkMaterial = new LinksConfiguration();
        tips.proximityMaterial = new ProximityEffectConfiguration();
        tips.meshOutlineMatrial = new Material();
        // The body child is made without Entity, so it cannot be found by name.
        foreach (var (name, description) in new[] { ("Pump", "离心泵"), ("Tank", "储水罐") })
        {
            var device = Entity(name);
            device.GetComponent<EntityItem>().descriptionName = description;
            var body = new GameObject(name + "Body");
            body.transform.SetParent(device.transform);
            body.AddComponent<MeshRenderer>();
            tips.deviceEntityObj.Add(device);
        }
        tips.InitEntityItem();
        tips.CreateToolTip();
        // Time moves to 0.02 s, and every enabled MonoBehaviour on an active object gets Start, so
        // SceneComponents register their events.
        Engine.Step();
    }

    /// <summary>
    /// entityName is copied once and ignores later renames; with repeated names, lookups return the
    /// earliest created match.
    /// </summary>
    static GameObject Entity(string name, GameObject parent = null)
    {
        var entity = new GameObject(name);
        entity.transform.SetParent(parent?.transform);
        entity.AddComponent<EntityItem>().SetCurrentGameObjectName();
        return entity;
    }

    /// <summary>
    /// Receivers are made when first asked for and then reused, so SetFocus, SetPress and SetTouch
    /// reach the listeners that scripts added.
    /// </summary>
    static Interactable Button(GameObject target, params Type[] receivers)
    {
        var interactable = target.AddComponent<Interactable>();
        foreach (var receiver in receivers)
            interactable.InteractableEvents.Add(new InteractableEvent { ReceiverType = receiver });
        return interactable;
    }

    /// <summary>
    /// With duration 1, the action built from this node reads Finished 50 frames after it starts,
    /// unless it is paused.
    /// </summary>
    static VisualizationNode Node(string name, UnityEngine.Events.UnityAction show)
    {
        var node = new VisualizationNode { name = name, duration = 1 };
        node.onStart.AddListener(show);
        return node;
    }
}

public static class Program
{
    public static void Main(string[] args)
    {
        // A first argument such as InKind picks the mode; one that does not parse throws before
        // anything is built.
        ExampleScene.Load(args.Length > 0 ? Enum.Parse<OperationModel>(args[0]) : OperationModel.Offline);
        for (string line; (line = Console.ReadLine()) != null;)
        {
            if (line.Trim().Length > 0)
                Console.WriteLine(Execute(line));
        }
        Engine.Unload();
    }

    /// <summary>
    /// Carries out one user action and returns the line to print for it.
    /// </summary>
    public static string Execute(string line)
    {
        // Splits on spaces only; name is null for a one-word line, which makes Find or float.Parse
        // throw into the catch.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var name = words.ElementAtOrDefault(1);
        try
        {
            switch (words[0])
            {
                // Later words go in as strings that TriggerEvent converts to the parameter types;
                // a void event returns null, which prints as "done". Unknown names and wrong
                // argument counts throw into the catch, and the event's own exceptions keep their
                // message.
                case "call": return $"{name} -> {ListenerFrameComponent.Instance.TriggerEvent(name, words.Skip(2).ToArray<object>()) ?? "done"}";
                case "click": Find<Interactable>(name).TriggerOnClick(); break;
                case "touch": Find<Interactable>(name).SetTouch(); break;
                case "focus": Find<Interactable>(name).SetFocus(true); break;
                case "unfocus": Find<Interactable>(name).SetFocus(false); break;
                case "press": Find<Interactable>(name).SetPress(true); break;
                case "release": Find<Interactable>(name).SetPress(false); break;
                case "open": Find<BaseWindow>(name).ShowThisView(); break;
                // Frames are seconds times 50, rounded: "wait 0.5" runs 25 frames and adds 0.5 to
                // time, while "wait 0.01" runs none.
                case "wait": Engine.Run(float.Parse(name, CultureInfo.InvariantCulture)); return $"time {Time.time}";
                case "show": return Show(Find<Transform>(name).gameObject);
                default: return "error: unknown command " + words[0];
            }
            return $"{words[0]} {name}";
        }
        catch (Exception e)
        {
            // Each failure, from parsing, lookup or script code, becomes one error line, and the
            // input loop goes on.
            return "error: " + e.Message;
        }
    }

    static T Find<T>(string name) where T : Component
    {
        // Also throws when the entity exists but has no T, because GetEntity returns null in both
        // cases.
        return EntityFrameComponent.Instance.GetEntity<T>(name) ?? throw new ArgumentException($"no {typeof(T).Name} named {name}");
    }

    /// <summary>
    /// Only Behaviours count as enabled, so Transform and MeshRenderer never appear in the list.
    /// </summary>
    static string Show(GameObject target)
    {
        var text = target.GetComponent<Text>();
        var tip = target.GetComponent<ToolTip>();
        return $"{target.name}: active {target.activeSelf}, position {target.transform.localPosition}, rotation {target.transform.localEulerAngles}"
            + (text ? $", text \"{text.text}\" {text.color}" : "")
            + (tip ? $", tooltip \"{tip.ToolTipText}\"" : "")
            + ", enabled: " + string.Join(" ", target.GetComponents<Behaviour>().Where(b => b.enabled).Select(b => b.GetType().Name));
    }
}
