using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace VallezaFramework
{
    /// <summary>
    /// Holds the scene's shared components and the listener events registered by name, which it raises on request.
    /// </summary>
    public class ListenerFrameComponent : MonoBehaviour
    {
        public static ListenerFrameComponent Instance { get; private set; }

        public ModelSelect modelSelect;
        public Intercom intercom;
        public Report report;
        public IconMenuControllerComponent iconMenuControllerComponent;
        public CloudPlatformSceneComponent cloudPlatformSceneComponent;
        public ButtonAudioSceneComponent buttonAudioSceneComponent;

        private readonly Dictionary<string, (object target, MethodInfo method)> events = new Dictionary<string, (object, MethodInfo)>();

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Registers the target's [AddListenerEvent] methods, private ones too, under their names.
        /// </summary>
        public void AddListenerEvents(object target)
        {
            foreach (var method in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (method.IsDefined(typeof(AddListenerEventAttribute)))
                    events[method.Name] = (target, method);
            }
        }

        /// <summary>
        /// Raises the event registered under eventName with args, converted to its parameter types, and returns its
        /// result.
        /// </summary>
        public object TriggerEvent(string eventName, params object[] args)
        {
            var (target, method) = events[eventName];
            var parameters = method.GetParameters();
            var values = args.Select((arg, i) => Convert.ChangeType(arg, parameters[i].ParameterType)).ToArray();
            return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, values, null);
        }
    }

    public enum OperationModel
    {
        Offline,
        InKind
    }

    /// <summary>
    /// The operation mode chosen for the run.
    /// </summary>
    public class ModelSelect : MonoBehaviour
    {
        public OperationModel operationModel;

        public OperationModel GetOperationModel()
        {
            return operationModel;
        }
    }

    /// <summary>
    /// The intercom panel: shows the countdown or the score on its Text.
    /// </summary>
    public class Intercom : MonoBehaviour
    {
        public void ShowTimeOrScore(string text)
        {
            GetComponent<Text>().text = text;
        }
    }

    /// <summary>
    /// The report panel: shows the end text on its Text.
    /// </summary>
    public class Report : MonoBehaviour
    {
        public void SetEndText(string text)
        {
            GetComponent<Text>().text = text;
        }
    }

    /// <summary>
    /// The tool icon menu: outlines the icon of the current step until the highlight is stopped.
    /// </summary>
    public class IconMenuControllerComponent : MonoBehaviour
    {
        private GameObject highLightIcon;

        public void SetHighLightTask(GameObject icon)
        {
            StopHighLightTask();
            highLightIcon = icon;
            icon.GetComponent<MeshOutline>().enabled = true;
        }

        public void StopHighLightTask()
        {
            if (highLightIcon)
                highLightIcon.GetComponent<MeshOutline>().enabled = false;
            highLightIcon = null;
        }
    }

    /// <summary>
    /// Plays the button sounds through the AudioSource beside it.
    /// </summary>
    public class ButtonAudioSceneComponent : SceneComponent
    {
        public AudioClip pressClip;
        public AudioClip unpressClip;

        public void PlayButtonPressAudio()
        {
            GetComponent<AudioSource>().PlayOneShot(pressClip);
        }

        public void PlayButtonUnpressAudio()
        {
            GetComponent<AudioSource>().PlayOneShot(unpressClip);
        }
    }
}
