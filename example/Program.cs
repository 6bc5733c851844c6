// Starts the timer: reads one action a line from standard input and prints the window after each,
// until the input ends or the program quits.
using System;

var host = new Host();
Console.WriteLine(host.Show());
string line;
while (!host.Tree.QuitCalled && (line = Console.ReadLine()) != null)
{
	if (line.Trim().Length == 0 || line.StartsWith("#"))
		continue;
	Console.WriteLine("> " + line);
	try
	{
		host.Do(line);
	}
	catch (Exception e)
	{
		// Like the engine, which prints a script's error and runs on.
		Console.WriteLine("error: " + e.Message);
		continue;
	}
	Console.WriteLine(host.Show());
}
if (host.Tree.QuitCalled)
	Console.WriteLine("quit");
