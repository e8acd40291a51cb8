/*
 * Checks the two set-up passes of the tooltip component on the example's pump. InitEntityItem
 * gives the device and its mesh their interaction and outline components, and CreateToolTip hangs
 * one hidden, labelled tooltip under each listed device.
 */
using System.Linq;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.UI.BoundsControl;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using Xunit;

public class ToolTipInitTests : SceneTest
{
    static ToolTipInitComponent Tips => Entity<ToolTipInitComponent>("ToolTipInit");

    /// <summary>
    /// Skips the first component, the Transform every GameObject has, and lists the rest by type
    /// name in order.
    /// </summary>
    static string Names(Component target) => string.Join(" ", target.gameObject.GetComponents<Component>().Skip(1).Select(c => c.GetType().Name));

    [Fact]
    public void DevicesGetTheirInteractionComponentsOnce()
    {
        Tips.InitEntityItem();
        var pump = Entity<BoundsControl>("Pump");
        Assert.Equal("EntityItem BoxCollider ObjectManipulator NearInteractionGrabbable NearInteractionTouchableVolume BoundsControl ConstraintManager MinMaxScaleConstraint Interactable", Names(pump));
        // Of the added components, the collider, manipulator, touchable volume and bounds control
        // start disabled.
        Assert.EndsWith("enabled: EntityItem NearInteractionGrabbable ConstraintManager MinMaxScaleConstraint Interactable", Run("show Pump"));
        // The bounds control measures the device's own BoxCollider and takes all five visual
        // configs from the component's fields.
        Assert.Equal(new object[] { pump.GetComponent<BoxCollider>(), Tips.boxMaterial, Tips.scaleMaterial, Tips.rotationMaterial, Tips.linkMaterial, Tips.proximityMaterial },
            new object[] { pump.BoundsOverride, pump.BoxDisplayConfig, pump.ScaleHandlesConfig, pump.RotationHandlesConfig, pump.LinksConfig, pump.HandleProximityEffectConfig });
        // Interactable gets press, focus and touch receivers, in that order.
        Assert.Equal(new[] { typeof(InteractableOnPressReceiver), typeof(InteractableOnFocusReceiver), typeof(InteractableOnTouchReceiver) },
            pump.GetComponent<Interactable>().InteractableEvents.Select(e => e.ReceiverType));
        var outline = Entity<MeshOutline>("PumpBody");
        Assert.Equal("MeshRenderer MeshOutline EntityItem", Names(outline));
        Assert.Equal((false, Tips.meshOutlineMatrial), (outline.enabled, outline.OutlineMaterial));
    }

    [Fact]
    public void EachDeviceGetsOneHiddenToolTipShowingItsDescription()
    {
        Tips.CreateToolTip();
        var tip = Entity<Transform>("Pump").gameObject.GetComponentsInChildren<ToolTip>(true).Single();
        Assert.Same(tip, Entity<ToolTip>("PumpLabel"));
        Assert.Equal("离心泵", tip.ToolTipText);
        var wrapper = tip.transform.parent;
        // The tooltip sits under a hidden wrapper named ToolTip, 0.52 above the device.
        Assert.Equal(("ToolTip", false, 0.52f), (wrapper.name, wrapper.gameObject.activeSelf, wrapper.localPosition.y));
        Assert.Equal(new Vector3(0.147f, 0.03875683f, 1f), Entity<Transform>("PumpLine").localScale);
        Assert.Equal(new Vector3(1, 1, 1), tip.transform.localScale);
        // With no template, CreateToolTip adds no tooltip to a newly listed device.
        Tips.templeToolTip = null;
        var valve = new GameObject("Valve");
        Tips.deviceEntityObj.Add(valve);
        Tips.CreateToolTip();
        Assert.Null(valve.GetComponentInChildren<ToolTip>(true));
    }
}
