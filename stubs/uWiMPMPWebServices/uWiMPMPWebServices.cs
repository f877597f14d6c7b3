// Stand-in for the web remote's uWiMPMPWebServices.dll: it carries only the file version that
// the installer checks (5.1.0.0 is the oldest it accepts).
[assembly: System.Reflection.AssemblyFileVersion("5.1.0.0")]
