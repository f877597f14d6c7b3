// Stand-in for the web remote's functions.js with the profiler's calls, as the release ships it.
