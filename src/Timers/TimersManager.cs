/*
 * Runs repeating callbacks on game time. SetLoopableTimer registers a Timer, the TimersManager's
 * LateUpdate adds Time.deltaTime to each timer and fires its action once per interval passed, and
 * ClearTimer removes timers by action. A timer whose owner is destroyed is dropped on the next
 * pass.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Timers
{
    /// <summary>
    /// 计时器: calls its action every interval seconds of game time.
    /// </summary>
    public class Timer
    {
        public readonly MonoBehaviour owner;
        public readonly float interval;
        public float elapsed;
        private readonly UnityAction action;

        public Timer(MonoBehaviour owner, float interval, UnityAction action)
        {
            this.owner = owner;
            this.interval = interval;
            this.action = action;
        }

        public UnityAction Delegate()
        {
            return action;
        }
    }

    /// <summary>
    /// 计时器管理: runs each timer until it is cleared or its owner is destroyed.
    /// </summary>
    public class TimersManager : MonoSingleton<TimersManager>
    {
        private List<Timer> timers = new List<Timer>();

        protected override void Init()
        {
        }

        protected override void UnInit()
        {
        }

        public Timer SetLoopableTimer(MonoBehaviour owner, float interval, UnityAction action)
        {
            Timer timer = new Timer(owner, interval, action);
            timers.Add(timer);
            return timer;
        }

        public void ClearTimer(UnityAction action)
        {
            timers.RemoveAll(t => t.Delegate() == action);
        }

        void LateUpdate()
        {
            // A copy is walked because an action may add or clear timers while the loop runs.
            foreach (Timer timer in timers.ToArray())
            {
                if (timer.owner == null)
                {
                    timers.Remove(timer);
                    continue;
                }
                timer.elapsed += Time.deltaTime;
                // The loop catches up: with interval 0.5 and a 1.2 s frame, it fires twice and
                // keeps 0.2. The Contains check stops once an action clears its own timer.
                while (timer.elapsed >= timer.interval - 0.0001f && timers.Contains(timer))
                {
                    timer.elapsed -= timer.interval;
                    timer.Delegate()();
                }
            }
        }
    }
}
