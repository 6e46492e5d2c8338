// Stands in for logman.exe, the Windows tool that creates, starts, stops, queries and deletes ETW
// trace sessions. This one records no events: it keeps the sessions it is told about in a text file
// (one "name<TAB>provider<TAB>output file<TAB>running" line each, in %TEMP%\logman-standin) and
// creates the empty output file on start. It answers with logman's exit codes (HRESULTs); where
// the OS keeps only the low byte of an exit code, callers see that byte.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace LogmanStandIn
{
    public static class Program
    {
        private const int S_OK = 0;
        private const int DataCollectorSetNotFound = unchecked((int)0x80300002);
        private const int DataCollectorSetNotRunning = unchecked((int)0x80300104);
        private const int DataCollectorSetAlreadyExists = unchecked((int)0x803000B7);
        private const int InvalidArgument = unchecked((int)0x80070057);

        private static readonly string StorePath =
            Path.Combine(Path.GetTempPath(), "logman-standin", "sessions.txt");

        private class Session
        {
            public string Name, Provider, Output;
            public bool Running;
        }

        public static int Main(string[] args)
        {
            // "create trace <name> ..." names the session after the collector type.
            var words = args.ToList();
            if (words.Count > 1 && words[0] == "create" && words[1] == "trace")
                words.RemoveAt(1);
            if (words.Count < 2)
                return Finish(InvalidArgument, "Usage: logman create trace|start|stop|query|delete <name> [-p <guid>] [-o <file>] [-ets]");

            string verb = words[0], name = words[1];
            var sessions = Load();
            var session = sessions.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
            switch (verb)
            {
                case "create":
                    if (session != null)
                        return Finish(DataCollectorSetAlreadyExists, "Data Collector Set already exists.");
                    sessions.Add(new Session { Name = name, Provider = Option(words, "-p"), Output = Option(words, "-o") });
                    break;
                case "start":
                    if (session != null && session.Running)
                        return Finish(DataCollectorSetAlreadyExists, "Data Collector Set already exists.");
                    // Unlike logman, which without -ets reports a Data Collector Set it does not
                    // know as not found, this stub starts any unknown name as a new session.
                    if (session == null)
                        sessions.Add(session = new Session { Name = name, Provider = Option(words, "-p"), Output = Option(words, "-o") });
                    try
                    {
                        if (!string.IsNullOrEmpty(session.Output))
                            File.Create(session.Output).Dispose();
                    }
                    catch (Exception ex)
                    {
                        return Finish(ex.HResult, ex.Message);
                    }
                    session.Running = true;
                    break;
                case "stop":
                    if (session == null)
                        return Finish(DataCollectorSetNotFound, "Data Collector Set was not found.");
                    if (!session.Running)
                        return Finish(DataCollectorSetNotRunning, "Data Collector Set is not running.");
                    // A session started with -ets lives only while it runs.
                    if (words.Contains("-ets"))
                        sessions.Remove(session);
                    else
                        session.Running = false;
                    break;
                case "query":
                    if (session == null)
                        return Finish(DataCollectorSetNotFound, "Data Collector Set was not found.");
                    Console.WriteLine("Name:        " + session.Name);
                    Console.WriteLine("Status:      " + (session.Running ? "Running" : "Stopped"));
                    Console.WriteLine("Output:      " + session.Output);
                    Console.WriteLine("Provider:    " + session.Provider);
                    return Finish(S_OK, null);
                case "delete":
                    if (session == null)
                        return Finish(DataCollectorSetNotFound, "Data Collector Set was not found.");
                    sessions.Remove(session);
                    break;
                default:
                    return Finish(InvalidArgument, "Unknown verb: " + verb);
            }
            Save(sessions);
            return Finish(S_OK, null);
        }

        private static string Option(List<string> words, string option)
        {
            int i = words.IndexOf(option);
            return i >= 0 && i + 1 < words.Count ? words[i + 1] : string.Empty;
        }

        private static int Finish(int code, string error)
        {
            Console.WriteLine(code == S_OK ? "The command completed successfully." : "Error: " + error);
            return code;
        }

        private static List<Session> Load()
        {
            if (!File.Exists(StorePath))
                return new List<Session>();
            return File.ReadAllLines(StorePath)
                .Select(line => line.Split('\t'))
                .Where(f => f.Length == 4)
                .Select(f => new Session { Name = f[0], Provider = f[1], Output = f[2], Running = f[3] == "1" })
                .ToList();
        }

        private static void Save(List<Session> sessions)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(StorePath));
            File.WriteAllLines(StorePath, sessions.Select(s =>
                string.Join("\t", s.Name, s.Provider, s.Output, s.Running ? "1" : "0")));
        }
    }
}
