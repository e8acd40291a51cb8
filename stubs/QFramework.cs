// Stand-in for QFramework's action interface (QFramework): a running action's status and its pause flag.
namespace QFramework
{
    public enum ActionStatus { NotStart, Started, Finished }

    public interface IAction
    {
        ActionStatus Status { get; }
        bool Paused { get; set; }
    }
}
