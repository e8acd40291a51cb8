/*
 * Prepares a list of device objects for mixed-reality interaction and labels. InitEntityItem adds
 * any missing EntityItem, collider, manipulation, bounds, constraint and Interactable components,
 * plus per-mesh outlines, and configures them. CreateToolTip then places one tooltip above each
 * device's BoxCollider, renames its parts and sets its text. CreateToolTip reads each device's
 * BoxCollider and EntityItem, which InitEntityItem adds, so InitEntityItem must run first. Both
 * methods can run again, because existing components and tooltips are reused instead of added a
 * second time.
 */
using VallezaFramework;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.UI.BoundsControl;
using QFramework;
using System;
using UnityEngine;
using PointerUtils = Microsoft.MixedReality.Toolkit.Input.PointerUtils;
using System.Collections.Generic;

/// <summary>
/// 提示框初始化管理组件
/// </summary>
public class ToolTipInitComponent : SceneComponent
{
    /// <summary>
    /// 提示框模板
    /// </summary>
    public GameObject templeToolTip;
    //设备实体列表
    public List<GameObject> deviceEntityObj = new List<GameObject>();

    /// <summary>
    /// InitEntityItem assigns these five configurations to every device's BoundsControl.
    /// </summary>
    public BoxDisplayConfiguration boxMaterial;        // 显示包围盒样式
    public ScaleHandlesConfiguration scaleMaterial;    // 显示缩放点样式
    public RotationHandlesConfiguration rotationMaterial;      // 显示旋转点样式
    public LinksConfiguration linkMaterial;            // 显示连线样式
    public ProximityEffectConfiguration proximityMaterial;     // 显示交互后样式
    /// <summary>
    /// InitEntityItem assigns this material to each MeshOutline it finds or adds.
    /// </summary>
    public Material meshOutlineMatrial;

    /// <summary>
    /// 组件禁用，会在当前组件所属场景卸载或退出的时候调用
    /// </summary>
    public override void EndComponent()
    {

    }

    /// <summary>
    /// 组件初始化，会在场景初始化时调用
    /// </summary>
    public override void StartComponent()
    {

    }

    /// <summary>
    /// 创建提示框，在训练项目中手动摄者创建时调用
    /// </summary>
    public void CreateToolTip()
    {
        // Without a template nothing is created or updated.
        if (templeToolTip == null)
            return;
        foreach (GameObject deviceObj in deviceEntityObj)
        {
            GameObject go;
            // The search includes inactive children, so a hidden tooltip from an earlier call is
            // found and its parent reused instead of making another copy.
            if (deviceObj.GetComponentInChildren<ToolTip>(true) == null)
            {
                go = GameObject.Instantiate(templeToolTip, deviceObj.transform);
            }
            else
            {
                go = deviceObj.GetComponentInChildren<ToolTip>(true).transform.parent.gameObject;
            }
            // The tooltip sits 0.02 above the top of the collider: a center of (0, 0.5, 0) and a
            // size y of 1 give local y 1.02.
            go.transform.localPosition = deviceObj.GetComponent<BoxCollider>().center + new Vector3(0, deviceObj.GetComponent<BoxCollider>().size.y / 2f + 0.02f, 0);
            go.name = "ToolTip";
            //修改子部件名字
            var entityItems = go.GetComponentsInChildren<EntityItem>(true);
            foreach (EntityItem entityItem in entityItems)
            {
                // Prefixing the device name keeps part names distinct per device, and the Contains
                // check stops a repeat call from adding the prefix twice.
                if (!entityItem.name.Contains(deviceObj.name))
                {
                    entityItem.name = deviceObj.name + entityItem.name;
                    entityItem.SetCurrentGameObjectName();
                }
            }
            //设置提示标签文字
            go.transform.GetComponentInChildren<ToolTip>(true).ToolTipText = deviceObj.GetComponent<EntityItem>().descriptionName;
            //修改线框粗细
            var lineRenerers = go.GetComponentsInChildren<MixedRealityLineRenderer>(true);
            foreach (var lineRenerer in lineRenerers)
            {
                // Only line renderers that also carry a MeshRenderer get this fixed scale.
                if (lineRenerer.GetComponent<MeshRenderer>() != null)
                {
                    lineRenerer.transform.localScale = new Vector3(0.147f, 0.03875683f, 1f);
                }
            }
            // Tooltips start hidden.
            go.SetActive(false);
        }
    }

    public void InitEntityItem()
    {
        foreach (GameObject deviceObj in deviceEntityObj)
        {
            // Most components added here start disabled, except NearInteractionGrabbable,
            // MinMaxScaleConstraint and Interactable; components already present keep their
            // enabled state.
            if (deviceObj.GetComponent<EntityItem>() == null)
            {
                deviceObj.AddComponent<EntityItem>().SetCurrentGameObjectName();
            }
            if (deviceObj.GetComponent<BoxCollider>() == null)
            {
                deviceObj.AddComponent<BoxCollider>().enabled = false;
            }
            if (deviceObj.GetComponent<ObjectManipulator>() == null)
            {
                deviceObj.AddComponent<ObjectManipulator>().enabled = false;
            }
            if (deviceObj.GetComponent<NearInteractionGrabbable>() == null)
            {
                deviceObj.AddComponent<NearInteractionGrabbable>().enabled = true;
            }
            if (deviceObj.GetComponent<NearInteractionTouchableVolume>() == null)
            {
                deviceObj.AddComponent<NearInteractionTouchableVolume>().enabled = false;
            }
            if (deviceObj.GetComponent<BoundsControl>() == null)
            {
                deviceObj.AddComponent<BoundsControl>().enabled = false;
            }
            // The bounds follow the BoxCollider, and all five display configurations are
            // overwritten on every call.
            deviceObj.GetComponent<BoundsControl>().BoundsOverride = deviceObj.GetComponent<BoxCollider>();
            deviceObj.GetComponent<BoundsControl>().BoxDisplayConfig = boxMaterial;
            deviceObj.GetComponent<BoundsControl>().ScaleHandlesConfig = scaleMaterial;
            deviceObj.GetComponent<BoundsControl>().RotationHandlesConfig = rotationMaterial;
            deviceObj.GetComponent<BoundsControl>().LinksConfig = linkMaterial;
            deviceObj.GetComponent<BoundsControl>().HandleProximityEffectConfig = proximityMaterial;
            if (deviceObj.GetComponent<ConstraintManager>() == null)
            {
                deviceObj.AddComponent<ConstraintManager>();
            }
            if (deviceObj.GetComponent<MinMaxScaleConstraint>() == null)
            {
                deviceObj.AddComponent<MinMaxScaleConstraint>().enabled = true;
            }
            if (deviceObj.GetComponent<Interactable>() == null)
            {
                deviceObj.AddComponent<Interactable>().enabled = true;
            }
            var interactable = deviceObj.GetComponent<Interactable>();
            // The events are rebuilt on every call in a fixed order: press at 0, focus at 1, touch
            // at 2. Code that casts InteractableEvents by index depends on this order.
            interactable.InteractableEvents.Clear();
            interactable.InteractableEvents.Add(new InteractableEvent { ReceiverType = typeof(InteractableOnPressReceiver) });
            interactable.InteractableEvents.Add(new InteractableEvent { ReceiverType = typeof(InteractableOnFocusReceiver) });
            interactable.InteractableEvents.Add(new InteractableEvent { ReceiverType = typeof(InteractableOnTouchReceiver) });
            // Only active mesh children are found, since inactive ones are not included; each gets
            // a disabled outline using meshOutlineMatrial, and an EntityItem if it has none.
            var meshRenderers = deviceObj.GetComponentsInChildren<MeshRenderer>();
            foreach (var meshRenderer in meshRenderers)
            {
                if (meshRenderer.GetComponent<MeshOutline>() == null)
                {
                    meshRenderer.gameObject.AddComponent<MeshOutline>();
                }
                meshRenderer.gameObject.GetComponent<MeshOutline>().enabled = false;
                meshRenderer.GetComponent<MeshOutline>().OutlineMaterial = meshOutlineMatrial;
                if (meshRenderer.GetComponent<EntityItem>() == null)
                {
                    meshRenderer.gameObject.AddComponent<EntityItem>().SetCurrentGameObjectName();
                }
            }
        }
    }
}
