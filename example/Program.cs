using System;

namespace Example
{
    public static class Program
    {
        /// <summary>Starts the program on the data folder given (else the program's own), then reads commands until the end of input.</summary>
        public static void Main(string[] args)
        {
            Console.Write(Host.Start(args.Length > 0 ? args[0] : null));
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
                Console.WriteLine("> " + line.Trim());
                Console.Write(Host.Do(line));
            }
        }
    }
}
