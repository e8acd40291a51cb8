using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VallezaFramework
{
    /// <summary>
    /// Marks a method that ListenerFrameComponent raises by its name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class AddListenerEventAttribute : Attribute { }

    /// <summary>
    /// A scene's component: at scene start its [AddListenerEvent] methods are registered and StartComponent runs; at
    /// unload EndComponent runs.
    /// </summary>
    public abstract class SceneComponent : MonoBehaviour
    {
        private readonly Dictionary<string, Coroutine> tasks = new Dictionary<string, Coroutine>();

        public virtual void StartComponent() { }

        public virtual void EndComponent() { }

        private void Start()
        {
            ListenerFrameComponent.Instance.AddListenerEvents(this);
            StartComponent();
        }

        private void OnDestroy()
        {
            EndComponent();
        }

        /// <summary>
        /// Runs action every interval seconds of game time, count times (0: until deleted), after onStart and before
        /// onEnd; a task of the same name is replaced.
        /// </summary>
        protected void AddTask(string taskName, float interval, int count, Action onStart, Action onEnd, Action action)
        {
            DeleteTask(taskName);
            tasks[taskName] = StartCoroutine(RunTask(interval, count, onStart, onEnd, action));
        }

        protected void DeleteTask(string taskName)
        {
            if (tasks.Remove(taskName, out var task))
                StopCoroutine(task);
        }

        private IEnumerator RunTask(float interval, int count, Action onStart, Action onEnd, Action action)
        {
            onStart?.Invoke();
            for (int i = 0; count == 0 || i < count; i++)
            {
                float due = Time.time + interval;
                yield return new WaitUntil(() => Time.time >= due);
                action();
            }
            onEnd?.Invoke();
        }

        protected T GetEntity<T>(string entityName) where T : Component
        {
            return EntityFrameComponent.Instance.GetEntity<T>(entityName);
        }

        protected void DisplayEntity(bool show, string entityName)
        {
            GetEntity<Transform>(entityName).gameObject.SetActive(show);
        }
    }
}
