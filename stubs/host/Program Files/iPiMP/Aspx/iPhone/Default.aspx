<%-- Stand-in for the web remote's own iPhone page, as installed before IpimpProfiler. --%>
