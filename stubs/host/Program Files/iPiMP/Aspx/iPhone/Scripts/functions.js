// Stand-in for the web remote's own functions.js, as installed before IpimpProfiler.
