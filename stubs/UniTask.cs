// Stand-in for UniTask (Cysharp.Threading.Tasks): Delay is done once that much game time of the frame loop has passed.
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public readonly struct UniTask
    {
        readonly float due;
        UniTask(float due) => this.due = due;

        public static UniTask Delay(TimeSpan delay) => new UniTask(Time.time + (float)delay.TotalSeconds);
        public Awaiter GetAwaiter() => new Awaiter(due);

        public readonly struct Awaiter : INotifyCompletion
        {
            readonly float due;
            internal Awaiter(float due) => this.due = due;

            public bool IsCompleted => Time.time >= due;
            public void GetResult() { }
            public void OnCompleted(Action continuation) => Coroutine.Start(Continue(due, continuation));

            static IEnumerator Continue(float due, Action continuation)
            {
                yield return new WaitUntil(() => Time.time >= due);
                continuation();
            }
        }
    }
}
