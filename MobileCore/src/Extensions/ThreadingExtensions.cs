using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Mobile.Core.Extensions
{
    public static class ThreadingExtensions
    {
        /// <summary>
        /// "await token.SwitchOffMainThreadAsync()" : la suite s'exécute sur un thread du pool
        /// quand on est sur le thread de l'interface (ou sous un contexte de synchronisation), et
        /// sur place sinon. Lève OperationCanceledException si le jeton est annulé.
        /// </summary>
        public static ThreadPoolAwaiter SwitchOffMainThreadAsync(this CancellationToken cancellationToken)
        {
            return new ThreadPoolAwaiter(cancellationToken);
        }

        public readonly struct ThreadPoolAwaiter : INotifyCompletion
        {
            private readonly CancellationToken _cancellationToken;

            public ThreadPoolAwaiter(CancellationToken cancellationToken)
            {
                _cancellationToken = cancellationToken;
            }

            public ThreadPoolAwaiter GetAwaiter() => this;

            public bool IsCompleted => _cancellationToken.IsCancellationRequested
                                       || SynchronizationContext.Current == null && TaskScheduler.Current == TaskScheduler.Default;

            public void OnCompleted(Action continuation)
            {
                Task.Run(continuation);
            }

            public void GetResult()
            {
                _cancellationToken.ThrowIfCancellationRequested();
            }
        }
    }
}
