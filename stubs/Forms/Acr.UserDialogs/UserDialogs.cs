// Stand-in for Acr.UserDialogs 6.x: UserDialogs.Instance shows each dialog or toast as one console line. The person's
// answers come from UserDialogs.Answers, which the caller fills: a bool for a confirm, a TimeSpan for a time prompt;
// with nothing (or something else) queued, a confirm answers Cancel and a time prompt is cancelled.
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    public class ConfirmConfig
    {
        public string Message { get; set; }
        public string OkText { get; set; } = "Ok";
        public string CancelText { get; set; } = "Cancel";
        public Action<bool> OnAction { get; set; }
    }

    public class TimePromptResult
    {
        public TimePromptResult(bool ok, TimeSpan value)
        {
            Ok = ok;
            Value = value;
        }

        public bool Ok { get; }
        public TimeSpan Value { get; }
    }

    public class TimePromptConfig
    {
        public string Title { get; set; }
        public bool IsCancellable { get; set; } = true;
        public TimeSpan? SelectedTime { get; set; }
        public int MinuteInterval { get; set; } = 1;
        public int? AndroidStyleId { get; set; }
        public Action<TimePromptResult> OnAction { get; set; }
    }

    public interface IProgressDialog : IDisposable
    {
        int PercentComplete { get; set; }
    }

    public sealed class UserDialogs
    {
        // The answers the person gives to the next dialogs, in order.
        public static readonly ConcurrentQueue<object> Answers = new ConcurrentQueue<object>();

        public static UserDialogs Instance { get; } = new UserDialogs();

        // The platform hands over its activity; dialogs are console lines here, so there is nothing to attach to.
        public static void Init(object activity) { }

        public void Alert(string message) => Console.WriteLine("[alert] " + message);
        public void Toast(string message, TimeSpan? dismissTimer = null) => Console.WriteLine("[toast] " + message);
        public void ShowSuccess(string message, int timeoutMillis) => Console.WriteLine("[success] " + message);
        public void ShowError(string message, int timeoutMillis) => Console.WriteLine("[error] " + message);
        public void ShowLoading(string title = null) => Console.WriteLine("[loading] " + title);
        public void HideLoading() => Console.WriteLine("[loading] hidden");
        public IProgressDialog Progress(string title = null) => new ProgressDialog("progress", title, true);
        public IProgressDialog Loading(string title, Action onCancel, string cancelText, bool show) => new ProgressDialog("loading", title, show);

        public Task<bool> ConfirmAsync(ConfirmConfig config)
        {
            bool ok = Answers.TryDequeue(out var answer) && answer is bool yes && yes;
            Console.WriteLine("[confirm] " + config.Message + " -> " + (ok ? config.OkText : config.CancelText));
            return Task.FromResult(ok);
        }

        // The answer comes once the dialog is up: OnAction runs on the main thread after the caller has gone on.
        public void Confirm(ConfirmConfig config)
        {
            bool ok = ConfirmAsync(config).Result;
            Device.BeginInvokeOnMainThread(() => config.OnAction?.Invoke(ok));
        }

        public void TimePrompt(TimePromptConfig config)
        {
            var result = Answers.TryDequeue(out var answer) && answer is TimeSpan time ? new TimePromptResult(true, time) : new TimePromptResult(false, config.SelectedTime ?? TimeSpan.Zero);
            Console.WriteLine("[time] " + config.Title + " -> " + (result.Ok ? result.Value.ToString(@"hh\:mm") : "Cancel"));
            Device.BeginInvokeOnMainThread(() => config.OnAction?.Invoke(result));
        }

        sealed class ProgressDialog : IProgressDialog
        {
            readonly string shown;   // the console tag of a shown dialog

            internal ProgressDialog(string kind, string title, bool show)
            {
                shown = show ? "[" + kind + "] " : null;
                if (show)
                    Console.WriteLine(shown + title);
            }

            public int PercentComplete { get; set; }

            public void Dispose()
            {
                if (shown != null)
                    Console.WriteLine(shown + "closed");
            }
        }
    }
}
