// Unity's part of the game: builds the scene in the data folder given as the argument, then runs
// the typed commands of standard input until quit or its end.
using System;
using Example;

Commands commands = new Commands(args[0], Console.Out);
while (commands.Run(Console.ReadLine() ?? "quit"))
{
}
