/*
 * Appends time-stamped lines to a file, opening it on the first write and flushing after every
 * line. The lock serializes callers that share one Log.
 */
using System;
using System.IO;
using System.Globalization;

namespace PageBoxGrid
{
	public class Log
	{
		public string filename;
		StreamWriter sw=null;

		public Log(string fn) {
			filename=fn;
		}

		public void write(string cmd) {
			lock(this) {
				DateTime now=DateTime.Now;
				if(sw==null)
					sw=File.AppendText(filename);
				sw.WriteLine(now.ToString("u", DateTimeFormatInfo.InvariantInfo)+": "+cmd);
				sw.Flush();
			}
		}
	}
}
