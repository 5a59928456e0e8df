// Stand-in for Xamarin.Forms: animations. A timer steps each animation on the main thread until its length has passed;
// at the end of a cycle the last step runs, then repeat(), then finished(value, cancelled); it restarts while repeat() says so.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public interface IAnimatable { }

    public class Animation
    {
        internal readonly Action<double> Step;

        public Animation(Action<double> callback)
        {
            Step = callback;
        }
    }

    public static class AnimationExtensions
    {
        static readonly Dictionary<(IAnimatable, string), Action> running = new Dictionary<(IAnimatable, string), Action>();

        // A new animation of the same name on the same element aborts the running one (finished(1, true)).
        public static void Animate(this IAnimatable self, string name, Animation animation, uint rate = 16, uint length = 250,
            Easing easing = null, Action<double, bool> finished = null, Func<bool> repeat = null)
        {
            var key = (self, name);
            bool stopped = false;
            Action abort = null;
            abort = () =>
            {
                stopped = true;
                finished?.Invoke(1, true);
            };
            Action previous;
            lock (running)
            {
                running.TryGetValue(key, out previous);
                running[key] = abort;
            }
            previous?.Invoke();
            Run(rate, length, easing, v => { if (!stopped) animation.Step(v); }, () =>
            {
                if (stopped)
                    return false;
                bool again = repeat != null && repeat();
                if (!again)
                    lock (running)
                        if (running.TryGetValue(key, out var current) && current == abort)
                            running.Remove(key);
                finished?.Invoke(1, false);
                return again;
            });
        }

        // Steps the eased progress (0..1) every rate ms on the main thread; cycleEnd() says whether to run again.
        internal static void Run(uint rate, uint length, Easing easing, Action<double> step, Func<bool> cycleEnd)
        {
            easing = easing ?? Easing.Linear;
            var clock = Stopwatch.StartNew();
            void Later() => Task.Delay((int)Math.Max(rate, 1)).ContinueWith(_ => Device.BeginInvokeOnMainThread(Tick));
            void Tick()
            {
                double t = length == 0 ? 1 : Math.Min(1, clock.ElapsedMilliseconds / (double)length);
                step(easing.Ease(t));
                if (t < 1)
                    Later();
                else if (cycleEnd())
                {
                    clock.Restart();
                    Later();
                }
            }
            Later();
        }
    }

    public static class ViewExtensions
    {
        public static Task<bool> FadeTo(this VisualElement view, double opacity, uint length = 250, Easing easing = null)
        {
            double from = view.Opacity;
            return To(v => view.Opacity = from + (opacity - from) * v, length, easing);
        }

        public static Task<bool> TranslateTo(this VisualElement view, double x, double y, uint length = 250, Easing easing = null)
        {
            double fromX = view.TranslationX, fromY = view.TranslationY;
            return To(v =>
            {
                view.TranslationX = fromX + (x - fromX) * v;
                view.TranslationY = fromY + (y - fromY) * v;
            }, length, easing);
        }

        public static Task<bool> RotateTo(this VisualElement view, double rotation, uint length = 250, Easing easing = null)
        {
            double from = view.Rotation;
            return To(v => view.Rotation = from + (rotation - from) * v, length, easing);
        }

        // Completes with false (not cancelled) once the animation has run its length.
        static Task<bool> To(Action<double> step, uint length, Easing easing)
        {
            var done = new TaskCompletionSource<bool>();
            AnimationExtensions.Run(16, length, easing, step, () => done.TrySetResult(false) && false);
            return done.Task;
        }
    }
}
