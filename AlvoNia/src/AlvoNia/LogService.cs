/*
 * Writes log messages to the console, each prefixed with its level: Error, Info or Warning.
 */
using System;
using ObsaVik;

namespace AlvoNia
{    
	public class LogService : ILogService
    {
        public void Error(string msg)
        {
			Console.WriteLine ("Error: "+msg);
        }

        public void Info(string msg)
        {
			Console.WriteLine ("Info: "+msg);
        }

        public void Warning(string msg)
        {
			Console.WriteLine ("Warning: "+msg);
        }
    }
}
