// The host's part, in a terminal: one command a line, from the keyboard or a piped file; the screen after each.
//   dotnet run --project example [-- --version N --must-update N]
using System;
using System.Linq;

namespace Evnonor.Example
{
    public static class Program
    {
        const string Help = "commands: show | tap <id> | type <id> <text> | select <id> <position or item> | pick <file> | "
                          + "photo <image file> | grant | back | push <title>: <text> | token <text> | quit";

        public static void Main(string[] args)
        {
            // Arg finds the flag and reads the next argument as an int, so "--version 3" gives 3;
            // a missing flag, or a flag given last with no value, gives the fallback, while a
            // value that is not a number makes int.Parse throw outside the try below and ends the
            // program.
            int Arg(string name, int fallback)
            {
                int i = Array.IndexOf(args, name);
                return i >= 0 && i + 1 < args.Length ? int.Parse(args[i + 1]) : fallback;
            }
            using (var session = new Session(Arg("--version", 1), Arg("--must-update", 1), Console.Out))
            {
                Console.WriteLine("web API stand-in on " + session.Server.BaseUrl + "\n" + Help);
                Console.Write(session.Screen());
                string line;
                // ReadLine gives null at the end of input, so a piped file ends the run as quit
                // would.
                while ((line = Console.ReadLine()) != null)
                {
                    // At most three words are split off, so the last one keeps its inner spaces:
                    // "type name Ann Lee" gives id "name" and text "Ann Lee".
                    var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                    // Blank lines and lines starting with # are skipped with no echo and no
                    // screen, so a piped script can hold notes.
                    if (words.Length == 0 || words[0].StartsWith("#"))
                        continue;
                    Console.WriteLine("> " + line.Trim());
                    if (words[0] == "quit")
                        break;
                    try
                    {
                        Run(session, words[0], words.Skip(1).ToArray(), line.Trim());
                    }
                    catch (Exception e) when (e is ArgumentException || e is InvalidCastException || e is IndexOutOfRangeException
                                              || e is NullReferenceException || e is System.IO.IOException)
                    {
                        // Only these kinds of error are treated as bad input: a missing word gives
                        // IndexOutOfRangeException and a view of the wrong type gives
                        // InvalidCastException. Any other exception ends the program.
                        Console.WriteLine("? " + e.Message + "\n" + Help);
                    }
                    // The screen is printed after every command, including one that failed.
                    Console.Write(session.Screen());
                }
            }
        }

        static void Run(Session session, string command, string[] words, string line)
        {
            // Rest gives the trimmed line after its first space, so spaces inside a file name
            // survive. A line with no space gives the whole line, so a bare "pick" looks for a
            // file named "pick" and fails.
            string Rest() => line.Substring(line.IndexOf(' ') + 1);
            switch (command)
            {
                case "show": session.Settle(); break;
                case "tap": session.Tap(words[0]); break;
                case "type": session.Type(words[0], words.Length > 1 ? words[1] : ""); break;
                case "select": session.Select(words[0], words[1]); break;
                case "pick": session.Pick(Rest()); break;
                case "photo": session.Photo(Rest()); break;
                case "grant": session.Grant(); break;
                case "back": session.Back(); break;
                case "push":
                    // Only the first colon splits: "push Hi: a: b" gives title "Hi" and body "a:
                    // b". With no colon, the whole rest is the title and the body is empty.
                    var parts = Rest().Split(':', 2);
                    session.Push(parts[0].Trim(), parts.Length > 1 ? parts[1].Trim() : "");
                    break;
                case "token": session.Token(Rest()); break;
                // This is caught in Main, which prints the message and the help.
                default: throw new ArgumentException("unknown command " + command);
            }
        }
    }
}
