/*
 * Runs a set of task factories and returns their results in argument order. Normally all tasks are
 * started at once and awaited together; when App.IsTesting is set they run one after another.
 */
using System;
using System.Threading.Tasks;

namespace LannoTix.Core.Helpers
{
    static class TaskHelper
    {
        public static Task<T[]> Run<T>(params Func<Task<T>>[] tasks)
        {
            if (!App.IsTesting)
            {
                return RunInParallel(tasks);
            }

            return RunSynchronously(tasks);
        }

        public static async Task<T[]> RunInParallel<T>(this Func<Task<T>>[] tasks)
        {
            var fileTasks = new Task<T>[tasks.Length];
            for (var i = 0; i < tasks.Length; i++)
            {
                var item = tasks[i];
                fileTasks[i] = item();
            }

            var result = await Task.WhenAll(fileTasks);
            return result;
        }

        /// <summary>
        /// Each factory starts only after the previous task finishes, so the first exception stops
        /// the remaining ones from running.
        /// </summary>
        public static async Task<T[]> RunSynchronously<T>(this Func<Task<T>>[] tasks)
        {
            var res = new T[tasks.Length];
            for (var i = 0; i < tasks.Length; i++)
            {
                var item = tasks[i];
                res[i] = await item();
            }

            return res;
        }
    }
}
