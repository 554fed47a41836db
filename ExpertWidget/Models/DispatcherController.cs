/*
 * Queues actions on the dispatcher queue of the thread that created the instance, returning false
 * when that thread had no queue or TryEnqueue rejects the action.
 */
#nullable enable

using System;
using DalneLia.UI.Interface;
using Microsoft.UI.Dispatching;

namespace ExpertWidget.Models
{
    public class DispatcherController : IDispatcherService
    {
        private DispatcherQueue? _dispatcherQueue = DispatcherQueue.GetForCurrentThread();

        public bool Dispatch(Action action)
        {
            if (_dispatcherQueue is null) return false;

            var handler = new DispatcherQueueHandler(action);

            return _dispatcherQueue.TryEnqueue(handler);
        }
    }
}
