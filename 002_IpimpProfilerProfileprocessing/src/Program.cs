using System;

namespace IpimpProfiler.Profileprocessing
{
	static class Program
	{
		// The constructor watches the files for the life of the program and returns only
		// after an aborting error.
		[STAThread]
		static void Main(string[] args)
		{
			new Profileprocessing(args);
		}
	}
}
