/// <summary>
/// A ThreadObject whose thread work is ThreadFunction. Start runs it on a new thread; WaitFor,
/// started as a coroutine, then calls OnFinished on the main thread.
/// </summary>
public class ThreadedJob : ThreadObject
{
    public ThreadedJob()
    {
        AsyncCall += ThreadFunction;
    }

    protected virtual void ThreadFunction() {}
}
