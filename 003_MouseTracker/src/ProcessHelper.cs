using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace MouseTracker
{
	public static class ProcessHelper
	{
		//http://www.c-sharpcorner.com/Forums/Thread/86865/problem-while-check-whether-an-application-is-already-running-or-not-and-set-focus-to-i.aspx

		#region FindProcess
		
		public static Process FindProcess(string name)
		{
			foreach (Process p in Process.GetProcesses())
				if (p.ProcessName.StartsWith(name))
					return p;
			return null;


		}

		#endregion

		#region FindProcesses
		
		/// <summary>
		/// Names containing ".vshost" are skipped so a debugger host process is not counted as a
		/// running copy.
		/// </summary>
		public static IList<Process> FindProcesses(string name)
		{
			List<Process> processes = new List<Process>();
			foreach (Process p in Process.GetProcesses())
				if (p.ProcessName.StartsWith(name) && !p.ProcessName.Contains(".vshost"))
					processes.Add(p);

			return processes;
		}
		
		#endregion

		#region FindAndKillProcess
		/// <summary>
		/// Finds and kills process by name (using startswith, not equals)
		/// </summary>
		/// <param name="name">Name of process</param>
		/// <returns>Always false</returns>
		public static bool FindAndKillProcess(string name)
		{
			// Prefix matching means any process whose name begins with the text is killed, except
			// this process; one that may not be ended or has already exited is skipped.
			foreach (Process p in Process.GetProcesses())
				if (p.Id != Process.GetCurrentProcess().Id)
					if (p.ProcessName.StartsWith(name))
						try { p.Kill(); }
						catch { }

			return false;
		}
		#endregion

		#region StartProcess
		/// <summary>
		/// Returns the value of Process.Start, which is false when no new process was started.
		/// </summary>
		public static bool StartProcess(String filename)
		{
			ProcessStartInfo processStartInfo = new ProcessStartInfo();
			processStartInfo.FileName = filename;

			Process process = new Process();
			process.StartInfo = processStartInfo;

			using (process)
				return process.Start();
		}
		#endregion

	}
}
