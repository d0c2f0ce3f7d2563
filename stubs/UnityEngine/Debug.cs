// Stand-in for the Unity engine: Debug, which writes each message as a line to standard output.
using System;

namespace UnityEngine {
	public class Debug {
		static void Write(object message) {
			Console.Out.WriteLine(message == null ? "Null" : message.ToString());
		}

		public static void Log(object message) {
			Write(message);
		}

		public static void LogError(object message) {
			Write(message);
		}
	}
}
