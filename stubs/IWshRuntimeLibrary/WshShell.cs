// Stand-in for Windows Script Host's WshShell COM class, which these machines lack.
// CreateShortcut returns a shortcut whose Save() writes the target path, the working folder
// and the description as text lines into the shortcut file.
using System.IO;

namespace IWshRuntimeLibrary
{
	public class WshShell
	{
		public object CreateShortcut(string path)
		{
			return new Shortcut(path);
		}

		class Shortcut : IWshShortcut
		{
			private string path;

			public Shortcut(string path)
			{
				this.path = path;
			}

			public string Description { get; set; }
			public string TargetPath { get; set; }
			public string WorkingDirectory { get; set; }

			public void Save()
			{
				File.WriteAllLines(path, new string[] { TargetPath, WorkingDirectory, Description });
			}
		}
	}
}
