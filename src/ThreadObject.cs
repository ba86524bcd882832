/*
 * Runs the AsyncCall subscribers on a new thread after Start; Run sets IsDone when they return.
 * The main thread polls Update, or yields on WaitFor in a coroutine, and OnFinished runs on the
 * polling thread once the work is done.
 */
using System.Collections;
using System.Threading;
 
public class ThreadObject
{
    public delegate void AsyncDelegate();
    public event AsyncDelegate AsyncCall;
    
    bool _done = false;
    public bool IsDone { 
        // The lock keeps the flag consistent between the worker thread and the polling thread.
        get { lock (this) { return _done; } }
        set { lock (this) { _done = value; } }
    }
    Thread _thread;
 
    public virtual void Start() {
        _thread = new Thread(Run);
        _thread.Start();
    }
 
    public virtual void Abort() {
        if (_thread != null) _thread.Abort();
    }
 
    protected virtual void OnFinished() {}
    
    public virtual bool Update() {
        if (IsDone) {
            // Every Update call after completion runs OnFinished again, not just the first one.
            OnFinished();
            return true;
        }
        return false;
    }
    
    public IEnumerator WaitFor() {
        while (!Update()) yield return null;
    }
    
    void Run() {
        if (AsyncCall != null) AsyncCall();
        IsDone = true;
    }
}
