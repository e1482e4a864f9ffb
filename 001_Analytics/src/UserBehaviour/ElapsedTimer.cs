/*
 * Measures time since construction or since the last StartNew, which swaps in a fresh stopwatch at
 * zero. After Dispose the reading stays frozen.
 */
using System;
using System.Diagnostics;

namespace Analytics.UserBehaviour {
    public class ElapsedTimer : IElapsedTimer, IDisposable {
	    private Stopwatch _sw;

	    public ElapsedTimer() {
		    _sw = Stopwatch.StartNew();
	    }

	    public void StartNew() {
		    _sw = Stopwatch.StartNew();
	    }

	    public long GetElapsedMillis() {
		    return _sw.ElapsedMilliseconds;
	    }

	    public void Dispose() {
		    _sw.Stop();
	    }
    }
}
