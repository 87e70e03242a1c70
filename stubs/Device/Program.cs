// Stand-in for the phone: runs the app with its data in a folder and takes the user's actions from standard input.
using System;

namespace Device
{
	static class Program
	{
		/// <summary>dotnet run --project stubs/Device [DATA_FOLDER]: the screen after the start, then after each command line.</summary>
		static int Main(string[] args)
		{
			string data = args.Length > 0 ? args[0] : "device-data";
			var phone = Phone.Start(data);
			Console.Write(phone.StartScreen);
			Console.Write(phone.Screen());
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				if (line.Trim() == "quit")
					break;
				if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
					continue;
				Console.WriteLine("> " + line.Trim());
				Console.Write(phone.Execute(line));
			}
			return 0;
		}
	}
}
