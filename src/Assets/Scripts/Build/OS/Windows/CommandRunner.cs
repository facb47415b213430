/*
 * Runs an external program, such as git, with the given arguments in a fixed working directory and
 * returns what it printed to standard output. GitCommit stages every change and commits it,
 * quoting the message as one argument.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

namespace Build.OS.Windows
{
    public class CommandRunner
    {
        public string ExecutablePath { get; }

        public string WorkingDirectory { get; }

        public CommandRunner(string executablePath, string workingDirectory = null)
        {
            ExecutablePath = executablePath ?? throw new ArgumentNullException(nameof(executablePath));
            WorkingDirectory = workingDirectory ?? Path.GetDirectoryName(executablePath);
        }

        public string Run(string arguments)
        {
            var startInfo = new ProcessStartInfo(ExecutablePath, arguments)
            {
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
                WorkingDirectory = WorkingDirectory
            };
            using (var process = new Process {StartInfo = startInfo})
            {
                process.Start();
                // Output is read to the end before WaitForExit so a full output pipe cannot block
                // the child. Standard error is not captured.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        public string GitCommit(string arguments)
        {
            this.Run("add -A");
            return this.Run("commit -m " + QuoteArgument(arguments));
        }

        private static string QuoteArgument(string argument)
        {
            // Follows Windows argument quoting: backslashes before a quote are doubled and the
            // quote is escaped, and trailing backslashes are doubled because the closing quote
            // follows. Examples: say "hi" -> "say \"hi\"", and dir\ -> "dir\\".
            string escaped = Regex.Replace(argument ?? "", @"(\\*)""", "$1$1\\\"");
            escaped = Regex.Replace(escaped, @"(\\+)$", "$1$1");
            return "\"" + escaped + "\"";
        }
    }
}
