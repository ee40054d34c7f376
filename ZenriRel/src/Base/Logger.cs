/*
 * Writes text lines to a log file that is created or overwritten when the logger is built,
 * flushing after every line until close is called.
 */
using System.IO;

namespace ZenriRel.Base
{
	public class Logger
	{
		private string mFileName;
		private FileInfo mFileInfo;
		private StreamWriter mStreamWriter;

		public Logger()
		{
			mFileName = "CyveNia.log";
			init();
		}

		public Logger(string fileName)
		{
			mFileName = fileName;
			init();
		}

		private void init()
		{
			mFileInfo = new FileInfo(mFileName);
			mStreamWriter = mFileInfo.CreateText();
		}

		public void close()
		{
			mStreamWriter.Close();
		}
		/// <summary>
		/// Flushing each line keeps the file current even if the process stops early.
		/// </summary>
		public void printLine(string line)
		{
			mStreamWriter.WriteLine(line);
			mStreamWriter.Flush();
		}

		public void printLines(string[] lines)
		{
			foreach (string line in lines)
			{
				printLine(line);
			}
		}
	}
}
