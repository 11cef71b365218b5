// The part of UniRx's Unity bridge that the game needs, on top of the real UniRx package: its own
// bridge files would drag in the main-thread dispatcher, triggers and uGUI. FromMicroCoroutine
// steps its enumerator once a frame on the engine stand-in; ToYieldInstruction records how the
// observable ended, for ObjectPool.cs; SubscribeToText sets Text.text.
using System;
using System.Collections;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

namespace UniRx
{
    public enum FrameCountType { Update }

    public static partial class Observable
    {
        public static IObservable<T> FromMicroCoroutine<T>(Func<IObserver<T>, CancellationToken, IEnumerator> coroutine,
            FrameCountType frameCountType = FrameCountType.Update)
        {
            return Create<T>(observer =>
            {
                var cancel = new CancellationTokenSource();
                Engine.StartCoroutine(null, coroutine(observer, cancel.Token));
                return Disposable.Create(cancel.Cancel);
            });
        }
    }

    public class ObservableYieldInstruction<T> : IObserver<T>
    {
        public bool HasResult { get; private set; }
        public bool HasError => Error != null;
        public bool IsCanceled => _cancel.IsCancellationRequested;
        public Exception Error { get; private set; }
        private readonly CancellationToken _cancel;

        public ObservableYieldInstruction(IObservable<T> source, CancellationToken cancel)
        {
            _cancel = cancel;
            source.Subscribe(this);
        }

        public void OnNext(T value) => HasResult = true;
        public void OnError(Exception error) => Error = error;
        public void OnCompleted() { }
    }

    public static class ObservableYieldExtensions
    {
        public static ObservableYieldInstruction<T> ToYieldInstruction<T>(this IObservable<T> source, bool throwOnError,
            CancellationToken cancel) => new ObservableYieldInstruction<T>(source, cancel);
    }

    public static class UnityUIComponentExtensions
    {
        public static IDisposable SubscribeToText<T>(this IObservable<T> source, Text text) =>
            source.SubscribeWithState(text, (x, t) => t.text = x.ToString());
    }
}
