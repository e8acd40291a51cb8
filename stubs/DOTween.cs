// Stand-in for DOTween (DG.Tweening): with nothing rendered to animate, a tween sets its end value on the transform.
using UnityEngine;

namespace DG.Tweening
{
    public enum RotateMode { FastBeyond360 }

    public static class ShortcutExtensions
    {
        public static void DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            var position = target.localPosition;
            position.y = endValue;
            target.localPosition = position;
        }

        public static void DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode) =>
            target.localEulerAngles = endValue;
    }
}
