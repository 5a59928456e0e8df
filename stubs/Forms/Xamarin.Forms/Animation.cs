// Stand-in for Xamarin.Forms: animations. A timer steps each animation on the main thread until its length has passed;
// at the end of a cycle the last step runs, then repeat(), then finished(value, cancelled); it restarts while repeat() says so.
using System;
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
        public static void Animate(this IAnimatable self, string name, Animation animation, uint rate = 16, uint length = 250,
            Easing easing = null, Action<double, bool> finished = null, Func<bool> repeat = null)
        {
            Run(rate, length, easing, animation.Step, () =>
            {
                bool again = repeat != null && repeat();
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
