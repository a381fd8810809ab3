// The start: builds the example level, then plays it from typed commands, one a line, printing the
// state at the start and after each command.
using System;

Level.Open();
Console.WriteLine(Level.State());
for (string line; (line = Console.ReadLine()) != null;)
{
    if (line.Trim().Length == 0) continue;
    Console.WriteLine(Level.Run(line) ? Level.State() : "unknown: " + line);
}
