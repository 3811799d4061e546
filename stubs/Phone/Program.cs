// The stand-in phone's console: `dotnet run --project stubs/Phone -- <App> [--data <folder>] [--lg <mcc>-<mnc>] [--social <file>] [--web <folder>]`,
// then one command a line.
using System;

namespace StandIn.Phone
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: Phone <App> [--data <folder>] [--lg <mcc>-<mnc>] [--social <file>] [--web <folder>]");
                return 2;
            }
            var options = new PhoneOptions();
            for (int i = 1; i < args.Length - 1; i++)
                if (args[i] == "--data") options.DataFolder = args[++i];
                else if (args[i] == "--lg") options.LG = args[++i];
                else if (args[i] == "--social") options.SocialFile = args[++i];
                else if (args[i] == "--web") options.WebData = args[++i];
            var phone = PhoneDevice.Start(args[0], options);
            Console.Write(phone.Do("wait 0"));
            string line;
            while (phone.Running && (line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0) continue;
                Console.WriteLine("> " + line);
                Console.Write(phone.Do(line));
            }
            return 0;
        }
    }
}
