// Stand-in for the Mixed Reality Toolkit (MRTK): the interaction components that the scripts set up and listen to.
// There is no hand or gaze input: the host raises click, focus, press and touch through Interactable.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Microsoft.MixedReality.Toolkit.UI
{
    public class Interactable : MonoBehaviour
    {
        public UnityEvent OnClick = new UnityEvent();
        public List<InteractableEvent> InteractableEvents = new List<InteractableEvent>();
        public bool HasFocus { get; private set; }

        public void TriggerOnClick() => OnClick.Invoke();

        public void SetFocus(bool focus)
        {
            HasFocus = focus;
            foreach (var receiver in Receivers<InteractableOnFocusReceiver>())
                (focus ? receiver.OnFocusOn : receiver.OnFocusOff).Invoke();
        }

        public void SetPress(bool press)
        {
            foreach (var receiver in Receivers<InteractableOnPressReceiver>())
                (press ? receiver.OnPress : receiver.OnRelease).Invoke();
        }

        public void SetTouch()
        {
            foreach (var receiver in Receivers<InteractableOnTouchReceiver>())
                receiver.OnTouchStart.Invoke();
        }

        IEnumerable<T> Receivers<T>() => InteractableEvents.Select(e => e.Receiver).OfType<T>();
    }

    public class InteractableEvent
    {
        ReceiverBase receiver;
        public Type ReceiverType { get; set; }

        /// <summary>The receiver, made from ReceiverType when first asked for.</summary>
        public ReceiverBase Receiver => receiver ??= (ReceiverBase)Activator.CreateInstance(ReceiverType);
    }

    public abstract class ReceiverBase { }

    public class InteractableOnFocusReceiver : ReceiverBase
    {
        public UnityEvent OnFocusOn = new UnityEvent(), OnFocusOff = new UnityEvent();
    }

    public class InteractableOnPressReceiver : ReceiverBase
    {
        public UnityEvent OnPress = new UnityEvent(), OnRelease = new UnityEvent();
    }

    public class InteractableOnTouchReceiver : ReceiverBase
    {
        public UnityEvent OnTouchStart = new UnityEvent();
    }

    /// <summary>
    /// Nothing here raises ButtonPressed or ButtonReleased, unlike MRTK, where pushing the button
    /// does.
    /// </summary>
    public class PressableButtonHoloLens2 : MonoBehaviour
    {
        public UnityEvent ButtonPressed = new UnityEvent(), ButtonReleased = new UnityEvent();
        public bool IsTouching { get; set; }
    }

    public class ToolTip : MonoBehaviour
    {
        public string ToolTipText { get; set; }
    }

    /// <summary>
    /// These components are empty here, unlike MRTK's, which show bounds and handle manipulation
    /// and constraints.
    /// </summary>
    public class BoundingBox : MonoBehaviour { }
    public class ObjectManipulator : MonoBehaviour { }
    public class ConstraintManager : MonoBehaviour { }
    public class MinMaxScaleConstraint : MonoBehaviour { }
}

namespace Microsoft.MixedReality.Toolkit.UI.BoundsControl
{
    public class BoundsControl : MonoBehaviour
    {
        public BoxCollider BoundsOverride { get; set; }
        public BoxDisplayConfiguration BoxDisplayConfig { get; set; }
        public ScaleHandlesConfiguration ScaleHandlesConfig { get; set; }
        public RotationHandlesConfiguration RotationHandlesConfig { get; set; }
        public LinksConfiguration LinksConfig { get; set; }
        public ProximityEffectConfiguration HandleProximityEffectConfig { get; set; }
    }

    public class BoxDisplayConfiguration : ScriptableObject { }
    public class ScaleHandlesConfiguration : ScriptableObject { }
    public class RotationHandlesConfiguration : ScriptableObject { }
    public class LinksConfiguration : ScriptableObject { }
    public class ProximityEffectConfiguration : ScriptableObject { }
}

namespace Microsoft.MixedReality.Toolkit.Input
{
    public class NearInteractionGrabbable : MonoBehaviour { }
    public class NearInteractionTouchableVolume : MonoBehaviour { }
    public static class PointerUtils { }
}

namespace Microsoft.MixedReality.Toolkit.Utilities
{
    /// <summary>
    /// Enabling this draws nothing here; MRTK's MeshOutline renders an outline around the mesh.
    /// </summary>
    public class MeshOutline : MonoBehaviour
    {
        public Material OutlineMaterial { get; set; }
    }

    public class MixedRealityLineRenderer : MonoBehaviour { }
}
