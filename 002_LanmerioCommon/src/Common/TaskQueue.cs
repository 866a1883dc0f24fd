/*
 * Runs asynchronous jobs one at a time by using a semaphore with a single slot.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Lanmerio.Common.Common
{
    public class TaskQueue
    {
        private const int InitialCount = 1;

        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(InitialCount);

        /// <summary>
        /// True while a job holds the slot, because CurrentCount drops from 1 to 0 until the slot
        /// is released.
        /// </summary>
        public bool HasRunningTasks => _semaphore.CurrentCount < InitialCount;

        public async Task<T> Enqueue<T>(Func<Task<T>> taskGenerator)
        {
            // The generator is invoked only after the slot is acquired, so a job does not start
            // until the previous one has finished.
            await _semaphore.WaitAsync();

            try
            {
                return await taskGenerator();
            }
            finally
            {
                // Releasing in finally stops a job that throws from blocking every later caller;
                // the exception still reaches this caller.
                _semaphore.Release();
            }
        }

        public async Task Enqueue(Func<Task> taskGenerator)
        {
            await _semaphore.WaitAsync();

            try
            {
                await taskGenerator();
            }
            finally
            {
                _semaphore.Release();
            }
        }
    }
}
