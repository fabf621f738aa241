// Stand-in for the pendant application's log (the host program can't be had here): each entry is
// one line on the console.
using System;

namespace DRAVEVIO.Robotics.Paint.Logging
{
	public static class Log
	{
		public enum Severity
		{
			Debug,
			Info,
			Minor,
			Error
		}

		public static void Msg(Severity severity, string message)
		{
			Console.WriteLine(severity + ": " + message);
		}

		public static void Exception(System.Exception exception)
		{
			Console.WriteLine("Exception: " + exception.GetType().Name + ": " + exception.Message);
		}
	}
}
