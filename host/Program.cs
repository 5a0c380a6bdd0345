// The program's start: builds the scene, runs a first frame, then reads one command a line from
// standard input until it ends, printing after each what a person would see.
using System;
using System.Text;

Console.OutputEncoding = Encoding.UTF8;
Scene.Build();
Console.Write(Commands.Run("wait 0.02"));
for (string line; (line = Console.ReadLine()) != null;)
{
    if (line.Trim() != "") Console.Write(Commands.Run(line));
}
