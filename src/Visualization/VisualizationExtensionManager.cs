using System;
using System.Collections.Generic;
using QFramework;
using UnityEngine;
using UnityEngine.Events;

namespace Visualization
{
    /// <summary>
    /// An asset holding named actions: one a step ("0", "1", ...) and "-1" for the end.
    /// </summary>
    public class VisualizationGraph : ScriptableObject
    {
        public List<VisualizationNode> nodes = new List<VisualizationNode>();
    }

    /// <summary>
    /// One named action of a graph: what it runs when started, and how long it lasts in game time.
    /// </summary>
    [Serializable]
    public class VisualizationNode
    {
        public string name;
        public float duration;
        public UnityEvent onStart = new UnityEvent();
    }

    /// <summary>
    /// Holds the actions of the registered graphs by name.
    /// </summary>
    public class VisualizationExtensionManager
    {
        public static VisualizationExtensionManager Instance { get; } = new VisualizationExtensionManager();

        private readonly Dictionary<string, VisualizationAction> actions = new Dictionary<string, VisualizationAction>();

        /// <summary>
        /// Makes a fresh, unstarted action for each node of the graph, replacing one of the same name.
        /// </summary>
        public void RegisterAction(VisualizationGraph graph)
        {
            foreach (var node in graph.nodes)
                actions[node.name] = new VisualizationAction(node);
        }

        public IAction GetAction(string actionName)
        {
            return actions.TryGetValue(actionName, out var action) ? action : null;
        }

        public IAction GetAndStart(string actionName)
        {
            var action = (VisualizationAction)GetAction(actionName);
            action?.Start();
            return action;
        }

        public void Clear()
        {
            actions.Clear();
        }

        /// <summary>
        /// Runs its node when started and is Finished once the node's duration has passed, unless it is paused.
        /// </summary>
        private class VisualizationAction : IAction
        {
            private readonly VisualizationNode node;
            private ActionStatus status;
            private float startTime;

            public VisualizationAction(VisualizationNode node)
            {
                this.node = node;
            }

            public bool Paused { get; set; }

            public ActionStatus Status
            {
                get
                {
                    if (status == ActionStatus.Started && !Paused && Time.time >= startTime + node.duration)
                        status = ActionStatus.Finished;
                    return status;
                }
            }

            public void Start()
            {
                status = ActionStatus.Started;
                startTime = Time.time;
                node.onStart.Invoke();
            }
        }
    }
}
