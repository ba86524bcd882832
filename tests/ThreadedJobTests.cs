/*
 * Checks that ThreadedJob runs ThreadFunction on another thread, and runs OnFinished after that
 * work on the thread that steps WaitFor. Job records thread ids so the test can compare them.
 */
using System.Collections;
using System.Threading;
using Xunit;

namespace Tests
{
    public class ThreadedJobTests
    {
        class Job : ThreadedJob
        {
            public int workThread = -1;
            public int finishThread = -1;
            public bool workDoneBeforeFinish;

            protected override void ThreadFunction()
            {
                Thread.Sleep(20);
                workThread = Thread.CurrentThread.ManagedThreadId;
            }

            protected override void OnFinished()
            {
                // workThread starts at -1, so any other value means ThreadFunction had already set
                // it when OnFinished ran.
                workDoneBeforeFinish = workThread != -1;
                finishThread = Thread.CurrentThread.ManagedThreadId;
            }
        }

        [Fact]
        public void RunsThreadFunctionOnThreadThenOnFinishedOnCaller()
        {
            var job = new Job();
            job.Start();
            // The enumerator is stepped by hand on this thread until it ends.
            IEnumerator wait = job.WaitFor();
            while (wait.MoveNext()) Thread.Sleep(1);

            int me = Thread.CurrentThread.ManagedThreadId;
            Assert.NotEqual(me, job.workThread);
            Assert.Equal(me, job.finishThread);
            Assert.True(job.workDoneBeforeFinish);
        }
    }
}
