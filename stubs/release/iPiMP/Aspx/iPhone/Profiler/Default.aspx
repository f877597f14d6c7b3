<%-- Stand-in for the profiler's pages under iPhone\Profiler, as the release ships them. --%>
