/*
 * A level-filtered logging front end. Each method checks its level against the configured mask and
 * then forwards to the given ILogger. When no ILogger is given, it uses a console writer that adds
 * a level tag and a colour. The most recently constructed Logger becomes the static Instance,
 * which is null until one is created.
 */
using System;
namespace Util {
	public class Logger {
		private class LogImp : ILogger {
			public void Debug(string msg, Exception e) {
				Println("<D>" + msg, e, ConsoleColor.White);
			}

			public void Info(string msg, Exception e) {
				Println("<I>" + msg, e, ConsoleColor.White);
			}

			public void Warn(string msg, Exception e) {
				Println("<W>" + msg, e, ConsoleColor.Yellow);
			}

			public void Error(string msg, Exception e) {
				Println("<E>" + msg, e, ConsoleColor.Red);
			}

			public void Fatal(string msg, Exception e) {
				Println("<F>" + msg, e, ConsoleColor.Red);
			}

			private void Println(string msg, Exception e, ConsoleColor color) {
				Println(msg, e != null ? e.StackTrace : null, color);
			}

			private void Println(string msg, string stackTrace, ConsoleColor color) {
				// The lock keeps one call's colour change, message and stack trace together when
				// several threads log through the same writer.
				lock(this) {
					Console.ForegroundColor = color;
					Console.WriteLine(msg);
					if (!string.IsNullOrEmpty(stackTrace)) {
						Console.WriteLine(stackTrace);
					}
				}
			}
		}

		private ILogger m_impl;
		private LogLevel m_level;

		private static Logger instance;
		public static Logger Instance { get { return instance; } }

		public Logger(ILogger impl, LogLevel level =  LogLevel.All) {
			if ((m_impl = impl) == null)
				m_impl = new LogImp();
			m_level = level;
			instance = this;
		}

		public bool Check(LogLevel logLevel) {
			// A level passes only when all of its bits are set in the mask. A mask without the
			// Debug bit, for example, suppresses Debug calls.
			return ((this.m_level & logLevel) == logLevel);
		}

		public void Debug(string msg, Exception e = null) {
			if (Check(LogLevel.Debug)) {
				m_impl.Debug(msg, e);
			}
		}

		public void Info(string msg, Exception e = null) {
			if (Check(LogLevel.Info)) {
				m_impl.Info(msg, e);
			}
		}

		public void Warn(string msg, Exception e = null) {
			if (Check(LogLevel.Warn)) {
				m_impl.Warn(msg, e);
			}
		}

		public void Error(string msg, Exception e = null) {
			if (Check(LogLevel.Error)) {
				m_impl.Error(msg, e);
			}
		}

		public void Fatal(string msg, Exception e = null) {
			if (Check(LogLevel.Fatal)) {
				m_impl.Fatal(msg, e);
			}
		}
	}
}
