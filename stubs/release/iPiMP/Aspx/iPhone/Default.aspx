<%-- Stand-in for the web remote's iPhone page with the profiler's links, as the release ships it. --%>
