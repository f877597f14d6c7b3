// Stand-in for the profiler's client script ProfilerClient.js, as the release ships it.
