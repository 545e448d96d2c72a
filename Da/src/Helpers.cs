/*
 * Da's cancellation helpers: a CancellationSession is one cancellable run (its token); the
 * CancellationSessionManager starts sessions one at a time and cancels the one that runs.
 */
using System;
using System.Threading;

namespace Helpers
{
    public sealed class CancellationSession : IDisposable
    {
        internal readonly CancellationSessionManager manager;
        internal readonly CancellationTokenSource source = new CancellationTokenSource();

        internal CancellationSession(CancellationSessionManager manager)
        {
            this.manager = manager;
        }

        public CancellationToken token => source.Token;

        /// <summary>Ends the run: the manager forgets it, so a later cancel does not reach it.</summary>
        public void Dispose()
        {
            manager.endSession(this);
            source.Dispose();
        }
    }

    public sealed class CancellationSessionManager
    {
        private CancellationSession current;

        /// <summary>Starts a session, cancelling the one that still runs.</summary>
        public CancellationSession StartSession()
        {
            var session = new CancellationSession(this);
            lock (this)
            {
                current?.source.Cancel();
                current = session;
            }
            return session;
        }

        /// <summary>Cancels the running session; false when none runs.</summary>
        public bool TryCancelCurrentSession()
        {
            lock (this)
            {
                current?.source.Cancel();
                return current != null;
            }
        }

        internal void endSession(CancellationSession session)
        {
            lock (this)
            {
                if (current == session) current = null;
            }
        }
    }
}
